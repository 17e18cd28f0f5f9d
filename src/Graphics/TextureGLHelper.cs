/*
 * Wraps one OpenGL texture name for a TextureS, sets it into the MonoGame texture object through
 * reflection, and applies sampler parameters. Work that needs the texture bound runs through
 * BindThen, which binds the texture, runs the action and then restores the earlier binding.
 * SetParam uses a flag set during BindThen to skip querying the binding. A nested region reaches
 * MonoGame's image decoding by reflection.
 */
using System.Reflection;
using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Reflections;
using Lycoris.Util;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

internal class TextureGLHelper
{
	private readonly TextureS texture;
	private readonly int glTextureId;
	private readonly TextureTarget textureTarget;

	/// <summary>
	/// While guaranteeBound is set, the GL query is skipped. Otherwise the texture currently bound
	/// for this target is compared with this texture's name.
	/// </summary>
	private bool Bound => guaranteeBound || glTextureId == LyGLGraphics.GetBoundTexture(textureTarget.ToTextureType());
	private bool guaranteeBound;

	public static TextureGLHelper Instantiate(TextureS texture, TextureTarget target, ref int glTextureId, Action? glAction = null) =>
		new(texture, target, ref glTextureId, glAction);

	private TextureGLHelper(
		TextureS texture,
		TextureTarget textureTarget, ref int glTextureId,
		Action? glAction = null)
	{
		// A negative id means no texture exists yet. One is generated and written back through the
		// ref parameter so the caller keeps it.
		if (glTextureId < 0)
		{
			glTextureId = LyGLApi.GenerateTextures(1);
		}
		this.texture = texture;
		this.glTextureId = glTextureId;
		this.textureTarget = textureTarget;

		// The texture's private fields are set by name to this GL texture and target, and its
		// graphics device is assigned the same way.
		Fields.Write(this.texture, "glTexture", glTextureId);
		Fields.Write(this.texture, "glTarget", textureTarget);

		// Get and assign graphicsDevice of Texture
		Fields.Find<GraphicsResource>("graphicsDevice").SetValue(this.texture, this.texture.Graphics.Device);

		// ApplySampler opens its own BindThen inside this one. Its restore rebinds this texture,
		// which the outer call had bound, so glAction still runs with this texture bound.
		BindThen(() =>
		{
			ApplySampler(texture.Sampler);
			glAction?.Invoke();
		});
	}

	public void ApplySampler(TextureSampler sampler)
	{
		BindThen(() =>
		{
			Set(sampler.MinFilter);
			Set(sampler.MagFilter);
			SetWrapS(sampler.WrapS);
			SetWrapT(sampler.WrapT);
			SetParam(TextureParameterName.TextureBaseLevel, 0);
			if (LyBackend.Compatibilities.CheckSupport(Lycoris.Backend.Platform.Compatibilities.Support.TextureMaxLevel))
			{
				// The highest mipmap level is the level count minus one, so a texture with 5
				// levels sends 4. A level count of zero sends 1000.
				SetParam(TextureParameterName.TextureMaxLevel,
					texture.LevelCount > 0 ? texture.LevelCount - 1 : 1000);
			}
		});
	}

	public void Bind()
	{
		LyGLApi.BindTexture(textureTarget, glTextureId);
	}

	public void BindIfUnbound()
	{
		if (!Bound)
			Bind();
	}

	public void BindThen(Action glAction)
	{
		var previous = LyGLGraphics.GetBoundTexture(textureTarget.ToTextureType());
		Bind();
		guaranteeBound = true;
		glAction();
		guaranteeBound = false;
		// MonoGame tracks what it bound, so its binding is put back.
		LyGLApi.BindTexture(textureTarget, previous);
	}

	public void SetParam(TextureParameterName paramName, int value)
	{
		BindIfUnbound();
		LyGLApi.TexParameter(textureTarget, paramName, value);
	}

	public void Set(TextureSampler.MinificationFilter minFilter) => SetParam(TextureParameterName.TextureMinFilter, (int)minFilter);

	public void Set(TextureSampler.MagnificationFilter magFilter) => SetParam(TextureParameterName.TextureMagFilter, (int)magFilter);

	public void SetWrapS(TextureSampler.TextureWrap wrap) => SetParam(TextureParameterName.TextureWrapS, (int)wrap);

	public void SetWrapT(TextureSampler.TextureWrap wrap) => SetParam(TextureParameterName.TextureWrapT, (int)wrap);

	#region MonoGame wrapper

	/// <summary>
	/// Copy of MonoGame.ImageResult.
	/// </summary>
	public struct ImageResult
	{
		public int Width;
		public int Height;
		public byte[] Data;
	}

	private static readonly Type ImageResultType = LycorisDeps.Type(LyBackend.Dependencies.MonoGame, "ImageResult");
	private static readonly StaticMethod ImageResultFromStreamMethod = Methods.FindStatic(ImageResultType, "FromStream");
	private static readonly PropertyInfo ImageResultWidthProp = Properties.Find(ImageResultType, "Width");
	private static readonly PropertyInfo ImageResultHeightProp = Properties.Find(ImageResultType, "Height");
	private static readonly PropertyInfo ImageResultDataProp = Properties.Find(ImageResultType, "Data");

	public static ImageResult ImageResultFromStream(Stream stream)
	{
		// FromStream is invoked with the stream and a requested component count of 4. Width,
		// Height and Data are then read from the returned object by property.
		const int requestComponents = 4;
		var result = ImageResultFromStreamMethod.Invoke(stream, requestComponents);
		return new ImageResult
		{
			Width = Properties.Read<int>(result, ImageResultWidthProp),
			Height = Properties.Read<int>(result, ImageResultHeightProp),
			Data = Properties.Read<byte[]>(result, ImageResultDataProp)
		};
	}

	#endregion
}
