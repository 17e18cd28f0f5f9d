/*
 * Holds the glTF clearcoat settings of one material and writes them onto a BSDFShader. The nested
 * Definition is the shape read from the extension's JSON block. Its ToExtension method resolves
 * each texture reference against the glTF fragment and atlas, then copies the factors into a new
 * extension. Apply later switches clearcoat on in the shader and passes it the factors and the
 * underlying textures, or null for any texture that is absent.
 */
using System.Reflection.Metadata.Ecma335;
using System.Text.Json.Serialization;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline.Gltf;

namespace Lycoris.Graphics.Material;

public class BSDFClearcoatExtension : IMaterialExtension<BSDFShader>
{
    public const string ExtensionName = "KHR_materials_clearcoat";

    public float ClearcoatFactor;
    public float ClearcoatRoughnessFactor;
    public DescribedTexture? ClearcoatTexture;
    public DescribedTexture? ClearcoatRoughnessTexture;
    public DescribedTexture? ClearcoatNormalTexture;

    public string Name => ExtensionName;

    public required IMaterial Material { get; init; }

    public void Apply(BSDFShader shader)
    {
        shader.UseClearcoat = true;
        shader.ClearcoatFactor = ClearcoatFactor;
        shader.ClearcoatRoughnessFactor = ClearcoatRoughnessFactor;
        shader.ClearcoatTexture = ClearcoatTexture?.Texture;
        shader.ClearcoatRoughnessTexture = ClearcoatRoughnessTexture?.Texture;
        shader.ClearcoatNormalTexture = ClearcoatNormalTexture?.Texture;
        // The shader takes one clearcoat UV set, read from ClearcoatTexture. When that texture is
        // absent, set 0 is used.
        shader.ClearcoatUV = ClearcoatTexture?.UVIndex ?? 0;

    }

    public class Definition
    {
        [JsonPropertyName("clearcoatFactor")]
        public float ClearcoatFactor { get; set; }
        [JsonPropertyName("clearcoatTexture")]
        public GltfTextureInfo ClearcoatTexture { get; set; }
        [JsonPropertyName("clearcoatRoughnessFactor")]
        public float ClearcoatRoughnessFactor { get; set; }
        [JsonPropertyName("clearcoatRoughnessTexture")]
        public GltfTextureInfo? ClearcoatRoughnessTexture { get; set; }
        [JsonPropertyName("clearcoatNormalTexture")]
        public GltfTextureInfo? ClearcoatNormalTexture { get; set; }

        /// <summary>
        /// Each texture info that is present goes through ToTexture with the same fragment and
        /// atlas, and an absent one leaves the field null. A factor missing from the JSON keeps the
        /// float default of 0.
        /// </summary>
        public BSDFClearcoatExtension ToExtension(
            IMaterial material,
            GltfJsonFragment json,
            GltfAtlas atlas
        )
        {
            return new BSDFClearcoatExtension
            {
                Material = material,
                ClearcoatFactor = ClearcoatFactor,
                ClearcoatRoughnessFactor = ClearcoatRoughnessFactor,
                ClearcoatTexture = ClearcoatTexture?.ToTexture(json, atlas),
                ClearcoatRoughnessTexture = ClearcoatRoughnessTexture?.ToTexture(json, atlas),
                ClearcoatNormalTexture = ClearcoatNormalTexture?.ToTexture(json, atlas),
            };
        }
    }
}
