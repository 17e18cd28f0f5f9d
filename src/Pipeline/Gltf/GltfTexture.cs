using System.Text.Json.Serialization;
using Lycoris.Core.Exception;
using Lycoris.Graphics;

namespace Lycoris.Pipeline.Gltf;

/// <summary>
/// Source is required for loading; Sampler may be left out.
/// </summary>
public class GltfTexture
{
    [JsonPropertyName("sampler")]
    public int? Sampler { get; set; }
    [JsonPropertyName("source")]
    public int? Source { get; set; }
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }
    
    /// <summary>
    /// Images are cached in the atlas by source and sampler index, so textures sharing an image and
    /// a sampler load it only once.
    /// </summary>
    public DescribedTexture ToTexture(GltfJsonFragment json, GltfAtlas atlas, uint uv)
    {
        if (!Source.HasValue)
            throw new NotImplementedException("Texture cannot have no source");
        // A missing sampler falls back to the default sampler.
        TextureSampler sampler = Sampler.HasValue ? json.Samplers[Sampler.Value].TextureSampler : TextureSampler.Default;
        // The texture keeps its sampler, so each sampler gets its own key: no sampler gives the source
        // index, sampler n gives source + images * (n + 1).
        int image = Source.Value + json.Images.Count * ((Sampler ?? -1) + 1);
        if (!atlas.TryGetImage(image, out var texture))
        {
            texture = json.Images[Source.Value].ToTexture(json, Source.Value, sampler);
            atlas.Put(image, texture);
        }
        return new DescribedTexture(texture, uv);
    }
}
