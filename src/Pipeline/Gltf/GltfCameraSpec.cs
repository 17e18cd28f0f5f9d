/*
 * Holds a glTF camera as System.Text.Json reads it, with each property bound to its JSON key by
 * JsonPropertyName. The orthographic and perspective settings are both nullable, and Type names
 * which of them applies. Extensions and extras sit on the camera and on each settings object, with
 * extras as dynamic values.
 */
using System.Text.Json.Serialization;

namespace Lycoris.Pipeline.Gltf;

/// <summary>
/// Type names which of Orthographic or Perspective holds the settings.
/// </summary>
public class GltfCameraSpec
{
    [JsonPropertyName("orthographic")]
    public OrthographicSpec? Orthographic { get; set; }
    
    [JsonPropertyName("perspective")]
    public PerspectiveSpec? Perspective { get; set; }
    
    /// <summary>
    /// Declared non-nullable but initialised with null!, so it stays null when the JSON has no type
    /// key.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = null!;
    
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public dynamic? Extras { get; set; }
    
    /// <summary>
    /// Every value here is a non-nullable float, so a missing key reads as 0.
    /// </summary>
    public class OrthographicSpec
    {
        [JsonPropertyName("xmag")]
        public float Xmag { get; set; }
        
        [JsonPropertyName("ymag")]
        public float YMag { get; set; }
        
        [JsonPropertyName("zfar")]
        public float Zfar { get; set; }
        
        [JsonPropertyName("znear")]
        public float Znear { get; set; }
        
        [JsonPropertyName("extensions")]
        public GltfExtensions? Extensions { get; set; }
        
        [JsonPropertyName("extras")]
        public dynamic? Extras { get; set; }
    }
    
    public class PerspectiveSpec
    {
        /// <summary>
        /// Nullable, so an absent aspect ratio stays null instead of reading as 0.
        /// </summary>
        [JsonPropertyName("aspectRatio")]
        public float? AspectRatio { get; set; }
        
        [JsonPropertyName("yfov")]
        public float YFov { get; set; }
        
        /// <summary>
        /// Mapped from the key "Zfar" with a capital Z, unlike the other lower-case keys.
        /// </summary>
        [JsonPropertyName("Zfar")]
        public float? Zfar { get; set; }
        
        [JsonPropertyName("znear")]
        public float Znear { get; set; }
        
        [JsonPropertyName("extensions")]
        public GltfExtensions? Extensions { get; set; }
        
        [JsonPropertyName("extras")]
        public dynamic? Extras { get; set; }
    }
}
