/*
 * Describes a glTF metallic-roughness material and configures a shader to draw it. Apply first
 * sets generic lighting and texture flags and the base texture, then passes every entry of
 * Extensions to the shader, and only then branches on the shader type. A BSDFShader receives the
 * material's factors, textures and UV sets, and the frame's culling, depth and blend state is set
 * from AlphaMode and DoubleSided. A BeShader gets a fixed lighting setup instead, and any other
 * shader is returned after the common step. BaseColor and BaseColorV3 share state that
 * SetBaseColor keeps in step.
 */
using System.Diagnostics;
using Lycoris.Backend;
using Lycoris.Backend.Props;
using Lycoris.Backend.Render;
using Lycoris.Core;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Material;

[DebuggerDisplay("{"+nameof(DebugDisplayString)+"}")]
public class BSDFMaterial : IMaterial
{
    /// <summary>
    /// RGB copy of baseColor. Only SetBaseColor writes either field, so the two cannot drift apart.
    /// </summary>
    private Vector3 baseColorV3;
    
    /// <summary>
    /// DefaultBaseTexture is an expression-bodied property, so each new material makes its own
    /// CreateTextureS call here.
    /// </summary>
    public DescribedTexture BaseTexture = DefaultBaseTexture;
    /// <summary>
    /// Factors that scale the BaseTexture texture color.
    /// </summary>
    private Vector4 baseColor = Vector4.One;
    
    public float MetallicFactor = 0.0f;
    public DescribedTexture MetallicRoughnessTexture = DefaultMetallicRoughnessTexture;
    public float RoughnessFactor;
    public DescribedTexture? NormalTexture = null;
    public Vector3 NormalTextureScale = Vector3.One;
    public DescribedTexture? OcclusionTexture = null;
    public float OcclusionStrength = 1.0f;
    public DescribedTexture? EmissiveTexture = null;
    public Vector3 EmissiveFactor = Vector3.Zero;
    
    public bool IsSpecularMaterial = false;
    public Vector3 SpecularColorFactor = Vector3.One;
    public DescribedTexture? SpecularTexture = null;
    public float SpecularFactor = 1.0f;
    
    public BSDFShader.AlphaModeType AlphaMode = BSDFShader.AlphaModeType.Opaque;
    public float AlphaCutoff = 0.5f;
    public bool DoubleSided = false;
    public bool Unlit = false;

    public float IndexOfRefraction = 1.5f;

    public List<IMaterialExtension> Extensions { get; } = new();

    public HashSet<string> AdditionalProperties = new();

    public string? Name { get; set; }
    
    /// <summary>
    /// Depth writing, depth testing and a LessEqual depth comparison. The BSDF path sets these on
    /// every apply, before the alpha-mode switch adjusts depth writes.
    /// </summary>
    private static readonly GLProp[] DefaultProps =
    [
        DepthBufferWriteProp.Default,
        DepthTestProp.Default,
        new DepthBufferFunctionProp(CompareFunction.LessEqual),
    ];
    
    public static DescribedTexture DefaultBaseTexture =>
        new(Engine.Graphics.CreateTextureS(1, 1, Color.White, name: nameof(DefaultBaseTexture)));
    /// <summary>
    /// In glTF the green channel holds roughness and blue holds metallic, so full green and blue
    /// leave RoughnessFactor and MetallicFactor unscaled when no texture is given.
    /// </summary>
    public static DescribedTexture DefaultMetallicRoughnessTexture =>
        new(Engine.Graphics.CreateTextureS(
            1,
            1,
            new Color(0, 255, 255),
            name: nameof(DefaultMetallicRoughnessTexture)
        ));

    public Vector4 BaseColor
    {
        get => baseColor;
        set => SetBaseColor(value);
    }

    public Vector3 BaseColorV3
    {
        get => baseColorV3;
        set => SetBaseColor(value);
    }

    private string DebugDisplayString => Name ?? $"BSDFMaterial";

    /// <summary>
    /// Orders opaque (0) before masked (1000) before blended (2000). An enum value outside these
    /// three throws.
    /// </summary>
    public int DrawOrder =>
        AlphaMode switch
        {
            BSDFShader.AlphaModeType.Opaque => 0,
            BSDFShader.AlphaModeType.Mask => 1000,
            BSDFShader.AlphaModeType.Blend => 2000,
            _ => throw new ArgumentOutOfRangeException()
        };
    
    /// <summary>
    /// Extensions run for every shader type, before the type checks. What each one does is left to
    /// ApplyExtension.
    /// </summary>
    public ShaderPrincipal Apply(ShaderPrincipal shader)
    {
        shader.LightingEnabled = true;
        shader.TextureEnabled = true;
        shader.VertexColorEnabled = false;
        shader.BaseTexture = BaseTexture.Texture;

        foreach (var extension in Extensions)
        {
            shader.ApplyExtension(extension);
        }

        if (shader is BSDFShader bsdfShader)
        {
            return Apply(bsdfShader);
        }

        if (shader is not BeShader basic)
        {
            return shader;
        }

        // This path uses only the base texture from the common step and ignores every material
        // factor.
        basic.DirectionalLight0.Enabled = true;
        basic.DirectionalLight0.DiffuseColor = new Vector3(1f);
        basic.DirectionalLight0.Direction = new Vector3(1f, -1f, -1f);
        basic.DirectionalLight0.SpecularColor = new Vector3(1f);
        
        basic.EnableDefaultLighting();
        
        basic.AmbientLightColor = new Vector3(0.6f);
        basic.SpecularColor = new Vector3(0.8f);
        basic.SpecularPower = 32f;
        return basic;
    }

    private BSDFShader Apply(BSDFShader bsdfShader)
    {
        // When unlit, the roughness, metallic and material-texture settings are not written, so
        // the shader keeps whatever values it already holds.
        bsdfShader.LightingEnabled = !Unlit;
        if (!Unlit)
        {
            bsdfShader.PrimaryLight.Enabled = true;
            bsdfShader.RoughnessFactor = RoughnessFactor;
            bsdfShader.MetallicFactor = MetallicFactor;
            bsdfShader.MetallicRoughnessTexture = MetallicRoughnessTexture.Texture;
            bsdfShader.MaterialUV = MetallicRoughnessTexture.UVIndex;
        }
        bsdfShader.SetBaseColor(BaseColor, true);
        bsdfShader.NormalTexture = NormalTexture?.Texture;
        // UV index and scale are written only when a texture exists; otherwise the shader keeps
        // its earlier values. The same holds for the occlusion and emissive blocks.
        if (NormalTexture != null)
        {
            bsdfShader.NormalUV = NormalTexture.UVIndex;
            bsdfShader.NormalScaleFactor = NormalTextureScale;
        }
        bsdfShader.OcclusionTexture = OcclusionTexture?.Texture;
        if (OcclusionTexture != null)
        {
            bsdfShader.OcclusionUV = OcclusionTexture.UVIndex;
            bsdfShader.OcclusionStrength = OcclusionStrength;
        }
        bsdfShader.EmissiveTexture = EmissiveTexture?.Texture;
        // Written even without an emissive texture, so a factor alone still reaches the shader.
        bsdfShader.EmissiveFactor = EmissiveFactor;
        if (EmissiveTexture != null)
        {
            bsdfShader.EmissiveUV = EmissiveTexture.UVIndex;
        }
        bsdfShader.AlphaCutoff = AlphaCutoff;
        bsdfShader.AlphaMode = AlphaMode;
        bsdfShader.DoubleSided = DoubleSided;

        // Resets culling and depth state on each apply so that settings from the previously
        // applied material do not carry over.
        Frame.Props.Set(RasterizerState.CullClockwise).SetAll(DefaultProps);
        
        switch (AlphaMode)
        {
            // Masked pixels are either kept whole or discarded, so they draw like opaque ones.
            case BSDFShader.AlphaModeType.Opaque:
            case BSDFShader.AlphaModeType.Mask:
                Frame.Props.Set(BlendState.Opaque).DepthBufferWrite.Enabled = true;
            break;
            case BSDFShader.AlphaModeType.Blend:
                // Blended surfaces are still depth-tested against what is already drawn, but they
                // do not write depth, so they do not hide each other.
                Frame.Props.Set(BlendState.NonPremultiplied).DepthBufferWrite.Enabled = false; 
                break;
                default:
                throw new ArgumentOutOfRangeException(nameof(AlphaMode), AlphaMode, null);
        }

        if (DoubleSided)
        {
            // Applied after the base rasterizer state, so it replaces the clockwise culling
            // set above.
            Frame.Props.Set(CullMode.None);
        }

        return bsdfShader;
    }

    /// <summary>
    /// Alpha is fixed at 1, so (0.5, 0.2, 0.1) becomes (0.5, 0.2, 0.1, 1).
    /// </summary>
    public void SetBaseColor(Vector3 color)
    {
        SetBaseColor(new Vector4(color, 1.0f));
    }

    public void SetBaseColor(Vector4 color)
    {
        baseColor = color;
        baseColorV3 = new Vector3(color.X, color.Y, color.Z);
    }
}
