/*
 * Holds the glTF transmission settings of one material and writes them onto a BSDFShader.
 * Definition is read from the extension's JSON, and ToExtension resolves its texture and copies
 * the factor. Apply switches transmission on and passes the factor, the texture and its UV set.
 */
using System.Text.Json.Serialization;
using Lycoris.Graphics.Shader;
using Lycoris.Pipeline.Gltf;

namespace Lycoris.Graphics.Material;

public class BSDFTransmissionExtension : IMaterialExtension<BSDFShader>
{
    public const string ExtensionName = "KHR_materials_transmission";
    
    public float TransmissionFactor;
    public DescribedTexture? TransmissionTexture;

    public string Name => ExtensionName;

    public required IMaterial Material { get; init; }

    public void Apply(BSDFShader shader)
    {
        shader.UseTransmission = true;
        shader.TransmissionTexture = TransmissionTexture?.Texture;
        shader.TransmissionFactor = TransmissionFactor;
        if (TransmissionTexture is not null)
        {
            shader.TransmissionUV = TransmissionTexture.UVIndex;
        }
    }

    public class Definition
    {
        [JsonPropertyName("transmissionFactor")]
        public float TransmissionFactor { get; set; }
        [JsonPropertyName("transmissionTexture")]
        public GltfTextureInfo? TransmissionTexture { get; set; }

        public BSDFTransmissionExtension ToExtension(
            IMaterial material,
            GltfJsonFragment json,
            GltfAtlas atlas
        )
        {
            // Without a transmission texture, a fresh white 1x1 default is used. Its full red
            // channel leaves TransmissionFactor unscaled, and Apply still receives a texture and
            // writes its UV set.
            return new BSDFTransmissionExtension
            {
                Material = material,
                TransmissionFactor = TransmissionFactor,
                TransmissionTexture = TransmissionTexture?.ToTexture(json, atlas)
                    ?? BSDFMaterial.DefaultBaseTexture,
            };
        }
    }
}
