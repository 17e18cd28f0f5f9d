/*
 * Holds glTF buffer and buffer view records as read from the JSON chunk; a view names a buffer by
 * index and a byte range inside it.
 */
using System.Text.Json.Serialization;
using Lycoris.Backend.Platform.OpenGL.Enumeration;

namespace Lycoris.Pipeline.Gltf;

public class GltfBuffer
{
    [JsonPropertyName("uri")]
    public string? URI { get; set; }
    
    [JsonPropertyName("byteLength")]
    public int ByteLength { get; set; }
    
    /// <summary>
    /// A plain field, which System.Text.Json skips by default, so it stays empty until the loader
    /// copies the binary chunk into it.
    /// </summary>
    public byte[] Data = [];
    
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }

    /// <summary>
    /// Returns a view over Data without copying; offset and count must lie inside Data.
    /// </summary>
    public Memory<byte> Read(int offset, int count) => Data.AsMemory(offset, count);
    public MemoryStream Stream(int offset, int length) => new MemoryStream(Data, offset, length);
}

public class GltfBufferView
{
    [JsonPropertyName("buffer")]
    public int Buffer { get; set; }
        
    [JsonPropertyName("byteOffset")]
    public int ByteOffset { get; set; } = 0;
        
    [JsonPropertyName("byteLength")]
    public int ByteLength { get; set; }
        
    [JsonPropertyName("byteStride")]
    public int? ByteStride { get; set; }
        
    [JsonPropertyName("target")]
    public BufferType? Target { get; set; }
        
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }
}
