using Lycoris.Core.Async;
using Lycoris.Graphics;
using Lycoris.Pipeline;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Core;

/// <summary>
/// Loads the engine's own resources (shaders, font), embedded in its assembly under their names,
/// and the game's assets, read from the Content folder beside the program.
/// </summary>
public static class Resources
{
    public const string ContentFolder = "Content";

    public static byte[] LoadBytes(string path)
    {
        using var stream = typeof(Resources).Assembly.GetManifestResourceStream(path)
                           ?? File.OpenRead(Path.Combine(AppContext.BaseDirectory, ContentFolder, path));
        using var bytes = new MemoryStream();
        stream.CopyTo(bytes);
        return bytes.ToArray();
    }

    public static Texture2D LoadTexture(string path) => LoadTextureS(path);

    /// <summary>
    /// The texture is created at once and its pixels are filled before the next update or draw, so
    /// this may run on a worker thread.
    /// </summary>
    public static TextureS LoadTextureS(string path)
    {
        return TextureS.FromStreamAsync(Engine.Graphics, new MemoryStream(LoadBytes(path)), TextureSampler.Default,
            SurfaceFormat.Color, MipmapMode.None, AsyncResultResolver.BeforeAny, path);
    }

    public static MaterialCollection LoadMaterialCollection(string path)
    {
        return MaterialFile.FromStream(new MemoryStream(LoadBytes(path))).ReadToMaterials();
    }
}
