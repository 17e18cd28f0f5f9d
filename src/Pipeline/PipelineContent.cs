/*
 * Wraps a value behind one GetValue call, and each factory chooses how that value is produced.
 * Lazy computes it once through Lazy<object>, Instance calls its producer on every request, Static
 * returns a fixed object, Scene reads a SceneBound's Value, and Json converts a JsonNode. Only the
 * JSON variant uses targetType; the others return their object as it is, so GetValue<T> throws
 * when the cast to T does not match.
 */
using System;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using Lycoris.Core.Exception;

namespace Lycoris.Pipeline;

public abstract class PipelineContent
{
	public abstract object GetValue(Type targetType = null);

	public virtual T GetValue<T>()
	{
		return (T)GetValue(typeof(T));
	}

	public static PipelineContent Lazy(Lazy<object> producer)
	{
		return new LazyContent(producer);
	}

	public static PipelineContent Instance(Func<object> producer)
	{
		return new InstanceContent(producer);
	}

	public static PipelineContent Static(object value)
	{
		return new StaticContent(value);
	}

	public static PipelineContent Scene(Lycoris.Core.SceneBound<object> producer)
	{
		return new SceneContent(producer);
	}

	public static PipelineContent Json(JsonNode value)
	{
		return new JsonContent(value);
	}

	private class JsonContent : PipelineContent
	{
		private JsonNode value;

		public JsonContent(JsonNode value)
		{
			this.value = value;
		}

		public override object GetValue(Type targetType = null)
		{
			// Without a target type, the node's text is returned instead of a converted object.
			if (!(targetType == (Type)null))
			{
				return JsonConverter.Convert(value, targetType);
			}
			return value.ToString();
		}

		public override T GetValue<T>()
		{
			// Enums are parsed from the node's text with Enum.Parse instead of going through
			// JsonConverter.
			if (typeof(T).IsEnum)
			{
				return (T)Enum.Parse(typeof(T), value.ToString());
			}
			return JsonConverter.Convert<T>(value);
		}
	}

	private class LazyContent : PipelineContent
	{
		private Lazy<object> producer;

		public LazyContent(Lazy<object> producer)
		{
			this.producer = producer;
		}

		public override object GetValue(Type targetType = null)
		{
			return producer.Value;
		}
	}

	private class InstanceContent : PipelineContent
	{
		private Func<object> producer;

		public InstanceContent(Func<object> producer)
		{
			this.producer = producer;
		}

		public override object GetValue(Type targetType = null)
		{
			return producer();
		}
	}

	private class StaticContent : PipelineContent
	{
		private object value;

		public StaticContent(object value)
		{
			this.value = value;
		}

		public override object GetValue(Type targetType = null)
		{
			return value;
		}
	}

	private class SceneContent : PipelineContent
	{
		private Lycoris.Core.SceneBound<object> producer;

		public SceneContent(Lycoris.Core.SceneBound<object> producer)
		{
			this.producer = producer;
		}

		public override object GetValue(Type targetType = null)
		{
			return producer.Value;
		}
	}
}
