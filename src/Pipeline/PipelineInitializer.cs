using System;
using Lycoris.Core.Exception;
using Lycoris.Logging;

namespace Lycoris.Pipeline;

/// <summary>
/// Reads settings values from a keyed or sequential source, with nested types for writing them
/// back.
/// </summary>
public abstract class PipelineInitializer
{
	/// <summary>
	/// Gets the value on the index. Use only in non-keyed collections!!
	/// </summary>
	public abstract object Next(string key);

	/// <summary>
	/// Gets the next value on the cursor.
	/// </summary>
	public virtual bool RequestNext<T>(string key, out T value)
	{
		value = default(T);
		// The out value stays default when nothing remains, so the caller must check the returned
		// bool.
		if (!HasMore(key))
		{
			return false;
		}
		value = Next<T>(key);
		return true;
	}

	public virtual bool RequestNext<T>(out T value)
	{
		// A null key selects the sequential, non-keyed form.
		return RequestNext<T>(null, out value);
	}

	/// <summary>
	/// Gets the next key on a keyed collection.
	/// </summary>
	public abstract bool NextKey(out string key);

	/// <summary>
	/// Checks that the document has a value to retrieve.
	/// </summary>
	public abstract bool HasMore(string key);

	/// <summary>
	/// Skips the next value of the file.
	/// </summary>
	public abstract void Skip();

	public virtual T Next<T>(string key)
	{
		return (T)Next(key);
	}

	internal abstract void Refresh();

	public abstract class Serializer
	{
		public abstract void Serialize(object value, Writer writer);
	}

	public abstract class Serializer<T> : Serializer
	{
		public abstract void Serialize(T value, Writer writer);

		public override void Serialize(object value, Writer writer)
		{
			// The cast throws if the value is not a T.
			Serialize((T)value, writer);
		}
	}

	public abstract class Writer
	{
		public abstract void Write(string key, string extraKey, object value);

		public void Write(string key, object value)
		{
			Write(key, null, value);
		}
	}
}
