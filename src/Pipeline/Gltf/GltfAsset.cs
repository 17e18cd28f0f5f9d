using System.Text.Json.Serialization;

namespace Lycoris.Pipeline.Gltf;

/// <summary>
/// Every field is optional here; presence of the version is not checked.
/// </summary>
public class GltfAsset
{
    [JsonPropertyName("copyright")]
    public string? Copyright { get; set; }

    [JsonPropertyName("generator")]
    public string? Generator { get; set; }
    
    [JsonPropertyName("version")]
    public string? Version { get; set; }
    
    [JsonPropertyName("minVersion")]
    public string? MinVersion { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public object? Extras { get; set; }
}
