using System.Text.Json.Serialization;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Core;
using Lycoris.Core.Async;
using Lycoris.Core.Exception;
using Lycoris.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Pipeline.Gltf;

public class GltfImage
{
    [JsonPropertyName("uri")]
    public string? URI { get; set; }

    [JsonPropertyName("mimeType")]
    public string? MimeType { get; set; }
    
    [JsonPropertyName("bufferView")]
    public int? BufferView { get; set; }
    
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }

    /// <summary>
    /// Textures with a URI load through the resource loader; embedded ones are read from their buffer
    /// view. Both are created at once, because the caller reads the result at once: waiting here on a
    /// task that creates a texture would block the main thread that must create it.
    /// </summary>
    public Once<TextureS> ToTexture(GltfJsonFragment json, int id, TextureSampler sampler)
    {
        Console.WriteLine($"Loading texture (Name={Name}, URI={URI}, ID={id})");
        if (URI != null)
        {
            return Once.New(Resources.LoadTextureS(URI));
        }
        if (BufferView == null)
        {
            throw new FileFormatException("Buffer view not specified");
        }
        // BufferView is known to be set here, so the -1 fallback is never used.
        int bufferView = BufferView.GetValueOrDefault(-1);

        // Mipmaps are generated only when the sampler asks for them.
        return Once.New(TextureS.FromStreamAsync(Engine.Graphics, json.BufferToStream(bufferView), sampler, SurfaceFormat.Color,
            sampler.GenerateMipmaps ? MipmapMode.Present : MipmapMode.None, AsyncResultResolver.BeforeAny, Name));
    }
}
