/*
 * Holds the glTF specular settings of one material and writes them onto a BSDFShader. Definition
 * is the JSON shape of the extension block. ToExtension fills in defaults for missing values,
 * resolves the textures through the glTF fragment and atlas, and builds the extension. Apply
 * switches specular on in the shader and passes the factors, the textures (null if absent) and the
 * UV sets of the textures that exist.
 */
using System.Reflection.Metadata.Ecma335;
using System.Text.Json.Serialization;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline.Gltf;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Material;

public class BSDFSpecularExtension : IMaterialExtension<BSDFShader>
{
    public const string ExtensionName = "KHR_materials_specular";
    
    public Vector3 SpecularColorFactor = Vector3.One;
    public float SpecularFactor = 1.0f;
    public DescribedTexture? SpecularTexture;
    public DescribedTexture? SpecularColorTexture;

    public string Name => ExtensionName;

    public required IMaterial Material { get; init; }

    public void Apply(BSDFShader shader)
    {
        shader.UseSpecular = true;
        shader.SpecularTexture = SpecularTexture?.Texture;
        shader.SpecularColorTexture = SpecularColorTexture?.Texture;
        shader.SpecularFactor = SpecularFactor;
        shader.SpecularColorFactor = SpecularColorFactor;
        // UV sets are written only for textures that exist, so a missing texture leaves the
        // shader's previous UV value untouched.
        if (SpecularTexture is not null)
        {
            shader.SpecularUV = SpecularTexture.UVIndex;
        }
        if (SpecularColorTexture is not null)
        {
            shader.SpecularColorUV = SpecularColorTexture.UVIndex;
        }
    }

    public class Definition
    {
        [JsonPropertyName("specularFactor")]
        public float SpecularFactor { get; set; } = 1.0f;
        [JsonPropertyName("specularTexture")]
        public GltfTextureInfo? SpecularTexture { get; set; }
        [JsonPropertyName("specularColorFactor")]
        public List<float>? SpecularColorFactor { get; set; }
        [JsonPropertyName("specularColorTexture")]
        public GltfTextureInfo? SpecularColorTexture { get; set; }

        public BSDFSpecularExtension ToExtension(
            IMaterial material,
            GltfJsonFragment jsonFragment,
            GltfAtlas atlas
        )
        {
            var extension = new BSDFSpecularExtension
            {
                Material = material,
                SpecularFactor = SpecularFactor,
                SpecularColorFactor = SpecularColorFactor?.Vector3FromFloats() ?? Vector3.One,
            };
            
            if (SpecularTexture != null)
            {
                extension.SpecularTexture = SpecularTexture.ToTexture(jsonFragment, atlas);
            }
            if (SpecularColorTexture != null)
            {
                extension.SpecularColorTexture = SpecularColorTexture.ToTexture(jsonFragment, atlas);
            }
            
            return extension;
        }
    }
}
