/*
 * Describes glTF meshes as deserialized from JSON: a mesh is a list of primitives, and each
 * primitive maps attribute names to accessor indices and may name an indices accessor and a
 * material by index.
 */
using System.Text.Json.Serialization;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Rendering;

namespace Lycoris.Pipeline.Gltf;

public class GltfMesh
{
    /// <summary>
    /// Primitives has no default, so every mesh in the JSON has to list them.
    /// </summary>
    [JsonPropertyName("primitives")]
    public List<GltfPrimitive> Primitives { get; set; } = null!;
    
    [JsonPropertyName("weights")]
    public List<float> Weights { get; set; } = new List<float>();

    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }
}

public class GltfPrimitive
{
    [JsonPropertyName("attributes")]
    public Dictionary<string, int> Attributes { get; set; }
    
    [JsonPropertyName("indices")]
    public int? Indices { get; set; }
    
    [JsonPropertyName("material")]
    public int? Material { get; set; }

    /// <summary>
    /// When the JSON gives no mode, a primitive is read as a triangle list.
    /// </summary>
    [JsonPropertyName("mode")]
    public TopologyType Topology { get; set; } = TopologyType.TriangleList;

    [JsonPropertyName("targets")]
    public List<dynamic> Targets { get; set; } = new List<dynamic>();
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }
}
