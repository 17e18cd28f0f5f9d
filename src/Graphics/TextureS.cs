using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Reflections;
using Lycoris.Core;
using Lycoris.Core.Async;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

/// <summary>
/// A 2D texture that keeps its own sampler and the path or name it was made from. Its GL work runs
/// on the main thread, so one can be made on any thread.
/// </summary>
public class TextureS : Texture2D
{
    private TextureGLHelper helper;
    private TextureSampler sampler;

    public GraphicsApi Graphics { get; }

    /// <summary>
    /// The path or name the texture was made from; empty when it was given none.
    /// </summary>
    public string Path { get; }

    public Size Size => new(Width, Height);

    /// <summary>
    /// Setting a sampler applies it to the native texture; changes made to the sampler object later
    /// are applied when the texture is drawn.
    /// </summary>
    public TextureSampler Sampler
    {
        get => sampler;
        set
        {
            sampler = value;
            LyBackend.RunOnMainThread(() => helper.ApplySampler(value));
        }
    }

    private TextureS(GraphicsApi graphics, Size size, bool mipmap, SurfaceFormat format, TextureSampler? sampler, string? name)
        : base(graphics.Device, size.Width, size.Height, mipmap, format)
    {
        Graphics = graphics;
        Name = name;
        Path = name ?? "";
        this.sampler = sampler ?? TextureSampler.Default;
        // MonoGame has created the native texture; the helper takes it over and applies the sampler.
        var glTexture = Fields.Read<int>(this, "glTexture");
        LyBackend.RunOnMainThread(() => helper = TextureGLHelper.Instantiate(this, TextureTarget.Texture2D, ref glTexture));
    }

    public static TextureS Create(GraphicsApi graphics, Size size, Color[] data, TextureSampler? sampler = null, string? name = null)
    {
        var texture = new TextureS(graphics, size, false, SurfaceFormat.Color, sampler, name);
        texture.SetData(data);
        return texture;
    }

    /// <summary>
    /// Decodes the image (PNG, JPEG, BMP, TGA...) at once and returns the texture at its size; its
    /// pixels are uploaded on the main thread when the resolver allows, e.g. before the next
    /// update or draw. Any mipmap mode but None gives the texture a full chain of mip levels.
    /// </summary>
    public static TextureS FromStreamAsync(GraphicsApi graphics, Stream stream, TextureSampler sampler,
        SurfaceFormat format, MipmapMode mipmapMode, AsyncResultResolver resolver, string? name)
    {
        var image = TextureGLHelper.ImageResultFromStream(stream);
        var texture = new TextureS(graphics, new Size(image.Width, image.Height), mipmapMode != MipmapMode.None, format,
            sampler, name);
        // The task is not started, so the task manager runs it on the main thread when it resolves.
        Engine.TaskManager.Submit(new Task(() => texture.Upload(image.Data)), resolver);
        return texture;
    }

    private void Upload(byte[] pixels)
    {
        SetData(pixels);
        if (LevelCount > 1)
            helper.BindThen(() => LyGLApi.GenerateMipmap(TextureTarget.Texture2D));
    }
}
