/*
 * Holds the JSON-deserialized form of a glTF animation and performs no validation. Each channel
 * picks a sampler by its position in Samplers, and each sampler names its input and output data by
 * index. Lists start empty, so a missing array gives zero items rather than null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Lycoris.Pipeline.Gltf;

public class GltfAnimation
{
    [JsonPropertyName("name")]
    public string? Name { get; set; }
    
    [JsonPropertyName("extensions")]
    public GltfExtensions? Extensions { get; set; }
    
    [JsonPropertyName("extras")]
    public object? Extras { get; set; }
    
    [JsonPropertyName("channels")]  
    public List<Channel> Channels { get; set; } = new List<Channel>();
    
    [JsonPropertyName("samplers")]
    public List<AnimationSampler> Samplers { get; set; } = new List<AnimationSampler>();

    public class Channel
    {
        /// <summary>
        /// Index into the enclosing animation's Samplers list; it is not range-checked here.
        /// </summary>
        [JsonPropertyName("sampler")]
        public int Sampler { get; set; }

        /// <summary>
        /// A missing target leaves this null even though the type is non-nullable.
        /// </summary>
        [JsonPropertyName("target")]
        public ChannelTarget Target { get; set; }

        [JsonPropertyName("extensions")]
        public GltfExtensions? Extensions { get; set; }

        [JsonPropertyName("extras")]
        public object? Extras { get; set; }

        public class ChannelTarget
        {
            /// <summary>
            /// Nullable, so a target with no node stays null instead of becoming node 0.
            /// </summary>
            [JsonPropertyName("node")]
            public int? Node { get; set; }

            [JsonPropertyName("path")]
            public string? Path { get; set; }

            [JsonPropertyName("extensions")]
            public GltfExtensions? Extensions { get; set; }

            [JsonPropertyName("extras")]
            public object? Extras { get; set; }
        }
    }

    public class AnimationSampler
    {
        /// <summary>
        /// Input and Output are plain ints, so a missing value deserializes to 0.
        /// </summary>
        [JsonPropertyName("input")]
        public int Input { get; set; }

        /// <summary>
        /// LINEAR is used when the file gives no interpolation.
        /// </summary>
        [JsonPropertyName("interpolation")]
        public string Interpolation { get; set; } = "LINEAR";

        [JsonPropertyName("output")]
        public int Output { get; set; }

        [JsonPropertyName("extensions")]
        public GltfExtensions? Extensions { get; set; }

        [JsonPropertyName("extras")]
        public object? Extras { get; set; }
    }
}
