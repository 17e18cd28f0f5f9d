/*
 * Exposes the material, texture, lighting and debug inputs of a physically based fragment shader
 * as typed C# properties over effect parameters. The protected constructor looks up every uniform
 * once by name and wraps each in a NullableEffectParameter, so writes to a parameter that tests as
 * absent are dropped. Nearly all properties are thin get/set pass-throughs. Texture setters go
 * through Set methods that also switch the matching use flag on or off, depending on whether a
 * texture was given. The only derived state is the world inverse transpose, which PostApply
 * recomputes only when the world matrix is flagged dirty.
 */
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Util;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Core = Lycoris.Core;

namespace Lycoris.Graphics.Shader;

/// <summary>
/// A shader based on the SMBX2 PBR fragment shader
/// </summary>
public class BSDFShader : BasicShader
{
    /// <summary>
    /// Values reach pbr_alpha_mode as their int value (0, 1 or 2). Reading back any other int
    /// yields an unnamed enum value, not an error.
    /// </summary>
    public enum AlphaModeType : int
    {
        Opaque = 0,
        Mask = 1,
        Blend = 2
    }
    
    /// <summary>
    /// Camera position
    /// </summary>
    public Vector3 CameraPosition
    {
        // Written straight to eye_position. Nothing here derives it from the view matrix, so the
        // caller must keep it in step with the camera.
        get => cameraPositionParameter.GetValueVector3();
        set => cameraPositionParameter.SetValue(value);
    }
    
    /// <summary>
    /// Use normal map
    /// </summary>
    public bool UseNormalMap
    {
        // SetNormalTexture also writes this flag. Setting it after assigning NormalTexture
        // overrides the value the texture setter chose. UseOcclusionMap and UseEmissiveMap pair
        // with their Set methods the same way.
        get => useNormalMapParameter.GetValueBoolean();
        set => useNormalMapParameter.SetValue(value);
    }
    
    /// <summary>
    /// Use occlusion map
    /// </summary>
    public bool UseOcclusionMap
    {
        get => useOcclusionMapParameter.GetValueBoolean();
        set => useOcclusionMapParameter.SetValue(value);
    }
    
    /// <summary>
    /// Use emissive map
    /// </summary>
    public bool UseEmissiveMap
    {
        get => useEmissiveMapParameter.GetValueBoolean();
        set => useEmissiveMapParameter.SetValue(value);
    }
    
    /// <summary>
    /// Use the IOR extension.
    /// </summary>
    public bool UseRefraction
    {
        // Drives pbr_use_ior_ext, the switch that IOR below depends on. Unlike the specular,
        // transmission and clearcoat switches, it is not registered in ExtensionParameterMap.
        get => useIorParameter.GetValueBoolean();
        set => useIorParameter.SetValue(value);
    }

    /// <summary>
    /// Enable specular
    /// </summary>
    public bool UseSpecular
    {
        // Writes pbr_use_specular_ext, which the constructor also registers under
        // KHR_materials_specular. It can therefore be toggled here or through the extension map;
        // UseTransmission and UseClearcoat work the same way.
        get => useSpecularParameter.GetValueBoolean();
        set => useSpecularParameter.SetValue(value);
    }

    /// <summary>
    /// Enable tranmission
    /// </summary>
    public bool UseTransmission
    {
        // Registered under KHR_materials_transmission. TransmissionFactor and TransmissionTexture
        // are set separately from this switch.
        get => useTransmissionParameter.GetValueBoolean();
        set => useTransmissionParameter.SetValue(value);
    }

    /// <summary>
    /// Enable clearcoat
    /// </summary>
    public bool UseClearcoat
    {
        get => useClearcoatParameter.GetValueBoolean();
        set => useClearcoatParameter.SetValue(value);
    }

    /// <summary>
    /// Normal map UV coordinates
    /// </summary>
    public uint NormalUV
    {
        // The shader stores the index as an int, and the uint is cast in the default unchecked
        // context. A value of 3 round-trips as 3, while values above int.MaxValue are sent as
        // negative ints and read back as the same uint. Every UV property below behaves the same
        // way.
        get => (uint)normalUvParameter.GetValueInt32();
        set => normalUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Material map UV coordinates
    /// </summary>
    public uint MaterialUV
    {
        get => (uint)materialUvParameter.GetValueInt32();
        set => materialUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Occlusion map UV coordinates
    /// </summary>
    public uint OcclusionUV
    {
        get => (uint)occlusionUvParameter.GetValueInt32();
        set => occlusionUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Emissive map UV coordinates
    /// </summary>
    public uint EmissiveUV
    {
        get => (uint)emissiveUvParameter.GetValueInt32();
        set => emissiveUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Specular map UV coordinates
    /// </summary>
    public uint SpecularUV
    {
        get => (uint)specularUvParameter.GetValueInt32();
        set => specularUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Specular color map UV coordinates
    /// </summary>
    public uint SpecularColorUV
    {
        get => (uint)specularColorUvParameter.GetValueInt32();
        set => specularColorUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Transmission map UV coordinates
    /// </summary>
    public uint TransmissionUV
    {
        get => (uint)transmissionUvParameter.GetValueInt32();
        set => transmissionUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Clearcoat map UV coordinates
    /// </summary>
    public uint ClearcoatUV
    {
        get => (uint)clearcoatUvParameter.GetValueInt32();
        set => clearcoatUvParameter.SetValue((int)value);
    }

    /// <summary>
    /// Metallic-roughness texture
    /// </summary>
    public TextureS MetallicRoughnessTexture
    {
        get => pbrTextureParameter.GetValueTextureS();
        set => SetMetallicRoughnessTexture(value);
    }

    /// <summary>
    /// Normal map
    /// </summary>
    public TextureS NormalTexture
    {
        // Assigning through the property routes to SetNormalTexture, so NormalTexture = null also
        // writes UseNormalMap = false. Every texture property below routes the same way to its own
        // Set method.
        get => normalTextureParameter.GetValueTextureS();
        set => SetNormalTexture(value);
    }
    
    /// <summary>
    /// Occlusion map
    /// </summary>
    public TextureS OcclusionTexture
    {
        get => occlusionTextureParameter.GetValueTextureS();
        set => SetOcclusionTexture(value);
    }
    
    /// <summary>
    /// Emissive map
    /// </summary>
    public TextureS EmissiveTexture
    {
        get => emissiveTextureParameter.GetValueTextureS();
        set => SetEmissiveTexture(value);
    }

    /// <summary>
    /// Specular texture
    /// </summary>
    public TextureS SpecularTexture
    {
        get => specularTextureParameter.GetValueTextureS();
        set => SetSpecularTexture(value);
    }
    
    /// <summary>
    /// Specular color map
    /// </summary>
    public TextureS SpecularColorTexture
    {
        get => specularColorTextureParameter.GetValueTextureS();
        set => SetSpecularColorTexture(value);
    }

    /// <summary>
    /// Transmission map
    /// </summary>
    public TextureS TransmissionTexture
    {
        get => transmissionTextureParameter.GetValueTextureS();
        set => SetTransmissionTexture(value);
    }
    
    /// <summary>
    /// Clearcoat texture
    /// </summary>
    public TextureS ClearcoatTexture
    {
        get => clearcoatTextureParameter.GetValueTextureS();
        set => SetClearcoatTexture(value);
    }

    /// <summary>
    /// Clearcoat roughness Texture
    /// </summary>
    public TextureS ClearcoatRoughnessTexture
    {
        // Has its own use flag, written by SetClearcoatRoughnessTexture, independent of the
        // clearcoat and clearcoat normal textures.
        get => clearcoatRoughnessTextureParameter.GetValueTextureS();
        set => SetClearcoatRoughnessTexture(value);
    }

    /// <summary>
    /// Clearcoat normal texture
    /// </summary>
    public TextureS ClearcoatNormalTexture
    {
        get => clearcoatNormalTextureParameter.GetValueTextureS();
        set => SetClearcoatNormalTexture(value);
    }

    /// <summary>
    /// Alpha mode
    /// </summary>
    public AlphaModeType AlphaMode
    {
        get => (AlphaModeType)alphaModeParameter.GetValueInt32();
        set => alphaModeParameter.SetValue((int)value);
    }

    /// <summary>
    /// Double-sided mode
    /// </summary>
    public bool DoubleSided
    {
        get => doubleSidedParameter.GetValueBoolean();
        set => doubleSidedParameter.SetValue(value);
    }
    
    /// <summary>
    /// Alpha mode cutoff
    /// </summary>
    public float AlphaCutoff
    {
        get => alphaCutoffParameter.GetValueSingle();
        set => alphaCutoffParameter.SetValue(value);
    }
    
    /// <summary>
    /// Metallic factor
    /// </summary>
    public float MetallicFactor
    {
        get => metallicFactorParameter.GetValueSingle();
        set => metallicFactorParameter.SetValue(value);
    }
    
    /// <summary>
    /// Roughness factor
    /// </summary>
    public float RoughnessFactor
    {
        get => roughnessFactorParameter.GetValueSingle();
        set => roughnessFactorParameter.SetValue(value);
    }
    
    /// <summary>
    /// Normal texture factor
    /// </summary>
    public Vector3 NormalScaleFactor
    {
        // A full Vector3 rather than one scalar, passed unchanged to pbr_normal_scale.
        get => normalScaleParameter.GetValueVector3();
        set => normalScaleParameter.SetValue(value);
    }
    
    /// <summary>
    /// Amoung of ambient occlusion to apply
    /// </summary>
    public float OcclusionStrength
    {
        get => occlusionStrengthParameter.GetValueSingle();
        set => occlusionStrengthParameter.SetValue(value);
    }
    
    /// <summary>
    /// Emissive factor
    /// </summary>
    public Vector3 EmissiveFactor
    {
        get => emissiveFactorParameter.GetValueVector3();
        set => emissiveFactorParameter.SetValue(value);
    }

    /// <summary>
    /// Specular color, if the specular_color extension is enabled
    /// </summary>
    public Vector3 SpecularColorFactor
    {
        get => specularColorFactorParameter.GetValueVector3();
        set => specularColorFactorParameter.SetValue(value);
    }

    /// <summary>
    /// Specular weight, if the specular extension is enabled
    /// </summary>
    public float SpecularFactor
    {
        get => specularFactorParameter.GetValueSingle();
        set => specularFactorParameter.SetValue(value);
    }

    /// <summary>
    /// Transmission value, if the transmission extension is enabled
    /// </summary>
    public float TransmissionFactor
    {
        get => transmissionFactorParameter.GetValueSingle();
        set => transmissionFactorParameter.SetValue(value);
    }

    /// <summary>
    /// Clearcoat factor, if the clearcoat extension is enabled
    /// </summary>
    public float ClearcoatFactor
    {
        get => clearcoatFactorParameter.GetValueSingle();
        set => clearcoatFactorParameter.SetValue(value);
    }

    /// <summary>
    /// Clearcoat roughness
    /// </summary>
    public float ClearcoatRoughnessFactor
    {
        get => clearcoatRoughnessFactorParameter.GetValueSingle();
        set => clearcoatRoughnessFactorParameter.SetValue(value);
    }

    /// <summary>
    /// IOR factor, if the IOR extension is enabled.
    /// </summary>
    public float IOR
    {
        get => iorParameter.GetValueSingle();
        set => iorParameter.SetValue(value);
    }

    /// <summary>
    /// Always-on ambient light
    /// </summary>
    public readonly IShaderLight AmbientLight;

    /// <summary>
    /// Main light
    /// </summary>
    public override IShaderLight PrimaryLight => primaryLight;

    /// <summary>
    /// Defines whether lighting is enabled
    /// </summary>
    public override bool LightingEnabled
    {
        // Writes use_lighting, a different uniform from pbr_use_lighting, which
        // PrimaryLight.Enabled writes. The two switches are set independently.
        get => useLightingParameter.GetValueBoolean();
        set => useLightingParameter.SetValue(value);
    }

    /// <summary>
    /// Clears out all debug values
    /// </summary>
    public void ClearDebugValues()
    {
        // The chained assignment runs right to left: DebugBase is set to false first, and each
        // setter in turn writes false to its own uniform.
        DebugTransmission = DebugOcclusion = DebugSpecularColor = DebugSpecular = DebugRoughness =
            DebugMetalness = DebugEmissives = DebugNormals = DebugUVs = DebugBase = false;
        // DebugClearcoat is an int rather than a bool, so it is reset to 0 separately.
        DebugClearcoat = 0;
    }

    /// <summary>
    /// Each Debug property writes its matching debug_ uniform. ClearDebugValues resets all of them
    /// together.
    /// </summary>
    public bool DebugBase
    {
        get => debugBaseParameter.GetValueBoolean();
        set => debugBaseParameter.SetValue(value);
    }

    public bool DebugUVs
    {
        get => debugUvsParameter.GetValueBoolean();
        set => debugUvsParameter.SetValue(value);
    }

    public bool DebugNormals
    {
        get => debugNormalParameter.GetValueBoolean();
        set => debugNormalParameter.SetValue(value);
    }
    public bool DebugEmissives
    { 
        get => debugEmissiveParameter.GetValueBoolean();
        set => debugEmissiveParameter.SetValue(value);
    }
    public bool DebugMetalness
    { 
        get => debugMetalnessParameter.GetValueBoolean();
        set => debugMetalnessParameter.SetValue(value);
    }
    public bool DebugRoughness
    {
        get => debugRoughnessParameter.GetValueBoolean();
        set => debugRoughnessParameter.SetValue(value);
    }
    public bool DebugSpecular
    {
        get => debugSpecularParameter.GetValueBoolean();
        set => debugSpecularParameter.SetValue(value);
    }
    public bool DebugSpecularColor
    {
        get => debugSpecularColorParameter.GetValueBoolean();
        set => debugSpecularColorParameter.SetValue(value);
    }
    public bool DebugTransmission
    {
        get => debugTransmissionParameter.GetValueBoolean();
        set => debugTransmissionParameter.SetValue(value);
    }
    public bool DebugOcclusion
    {
        get => debugOcclusionParameter.GetValueBoolean();
        set => debugOcclusionParameter.SetValue(value);
    }
    /// <summary>
    /// The only integer debug switch; ClearDebugValues resets it to 0.
    /// </summary>
    public int DebugClearcoat
    {
        get => debugClearcoatParameter.GetValueInt32();
        set => debugClearcoatParameter.SetValue(value);
    }
    
    /// <summary>
    /// Chains to the protected constructor, which builds every parameter wrapper and both lights
    /// before this body runs. A null graphics falls back to Core.Engine.Graphics. The bytecode,
    /// however, always comes from Core.Engine.Graphics.Shaders, whichever API is passed.
    /// </summary>
    public BSDFShader(GraphicsApi? graphics = null) : this(graphics ?? Core.Engine.Graphics,
        Core.Engine.Graphics.Shaders.BSDFShaderBytecode)
    {
        // These ambient defaults (enabled, intensity 1, white) are applied only by this public
        // constructor. A subclass that calls the protected constructor directly starts from
        // whatever values the effect already holds.
        AmbientLight.Enabled = true;
        AmbientLight.Intensity = 1.0f;
        AmbientLight.Color = Vector3.One;
    }

    /// <summary>
    /// Bound to the pbr_light_* uniforms in the constructor and exposed read-only through
    /// PrimaryLight.
    /// </summary>
    private IShaderLight primaryLight;
    /// <summary>
    /// Last result of PostApply. Keeping it means the inversion runs only when the world matrix
    /// changes.
    /// </summary>
    private Matrix worldInverseTransposeMatrix;
    /// <summary>
    /// Each parameter field below is assigned once, in the protected constructor. Each wraps the
    /// effect parameter looked up by name, and writes through a wrapper whose parameter tests as
    /// absent are dropped.
    /// </summary>
    private readonly NullableEffectParameter worldInverseTransposeParameter;
    private readonly NullableEffectParameter cameraPositionParameter;
    private readonly NullableEffectParameter alphaCutoffParameter;
    private readonly NullableEffectParameter metallicFactorParameter;
    private readonly NullableEffectParameter roughnessFactorParameter;
    private readonly NullableEffectParameter normalScaleParameter;
    private readonly NullableEffectParameter occlusionStrengthParameter;
    private readonly NullableEffectParameter emissiveFactorParameter;
    private readonly NullableEffectParameter specularFactorParameter;
    private readonly NullableEffectParameter specularColorFactorParameter;
    private readonly NullableEffectParameter iorParameter;
    private readonly NullableEffectParameter useNormalMapParameter;
    private readonly NullableEffectParameter useOcclusionMapParameter;
    private readonly NullableEffectParameter useEmissiveMapParameter;
    private readonly NullableEffectParameter useIorParameter;
    private readonly NullableEffectParameter useLightingParameter;
    private readonly NullableEffectParameter useSpecularParameter;
    private readonly NullableEffectParameter useSpecularColorTextureParameter;
    private readonly NullableEffectParameter useSpecularTextureParameter;
    private readonly NullableEffectParameter useTransmissionParameter;
    private readonly NullableEffectParameter useClearcoatParameter;
    private readonly NullableEffectParameter useClearcoatTextureParameter;
    private readonly NullableEffectParameter useClearcoatRoughnessTextureParameter;
    private readonly NullableEffectParameter useClearcoatNormalTextureParameter;
    private readonly NullableEffectParameter clearcoatFactorParameter;
    private readonly NullableEffectParameter clearcoatRoughnessFactorParameter;
    private readonly NullableEffectParameter transmissionFactorParameter;
    private readonly NullableEffectParameter alphaModeParameter;
    private readonly NullableEffectParameter doubleSidedParameter;
    private readonly NullableEffectParameter normalUvParameter;
    private readonly NullableEffectParameter materialUvParameter;
    private readonly NullableEffectParameter occlusionUvParameter;
    private readonly NullableEffectParameter emissiveUvParameter;
    private readonly NullableEffectParameter specularUvParameter;
    private readonly NullableEffectParameter specularColorUvParameter;
    private readonly NullableEffectParameter transmissionUvParameter;
    private readonly NullableEffectParameter clearcoatUvParameter;
    private readonly NullableEffectParameter pbrTextureParameter;
    private readonly NullableEffectParameter normalTextureParameter;
    private readonly NullableEffectParameter occlusionTextureParameter;
    private readonly NullableEffectParameter emissiveTextureParameter;
    private readonly NullableEffectParameter specularTextureParameter;
    private readonly NullableEffectParameter specularColorTextureParameter;
    private readonly NullableEffectParameter transmissionTextureParameter;
    private readonly NullableEffectParameter clearcoatNormalTextureParameter;
    private readonly NullableEffectParameter clearcoatRoughnessTextureParameter;
    private readonly NullableEffectParameter clearcoatTextureParameter;
    private readonly NullableEffectParameter debugBaseParameter;
    private readonly NullableEffectParameter debugUvsParameter;
    private readonly NullableEffectParameter debugNormalParameter;
    private readonly NullableEffectParameter debugEmissiveParameter;
    private readonly NullableEffectParameter debugMetalnessParameter;
    private readonly NullableEffectParameter debugRoughnessParameter;
    private readonly NullableEffectParameter debugSpecularParameter;
    private readonly NullableEffectParameter debugSpecularColorParameter;
    private readonly NullableEffectParameter debugTransmissionParameter;
    private readonly NullableEffectParameter debugClearcoatParameter;
    private readonly NullableEffectParameter debugOcclusionParameter;

    /// <summary>
    /// Only binds pbr_texture and writes no companion boolean.
    /// </summary>
    public void SetMetallicRoughnessTexture(TextureS texture)
    {
        pbrTextureParameter.SetValue(texture);
    }

    public void SetNormalTexture(TextureS texture)
    {
        // Both writes come from the same argument, flag first. A non-null texture turns the map
        // on, while null turns it off and passes null on to the texture parameter.
        UseNormalMap = texture is not null;
        normalTextureParameter.SetValue(texture);
    }

    public void SetOcclusionTexture(TextureS texture)
    {
        UseOcclusionMap = texture is not null;
        occlusionTextureParameter.SetValue(texture);
    }
    
    public void SetEmissiveTexture(TextureS texture)
    {
        UseEmissiveMap = texture is not null;
        emissiveTextureParameter.SetValue(texture);
    }

    public void SetSpecularTexture(TextureS texture)
    {
        // This boolean has no public property of its own, so it is written straight to
        // pbr_use_specular_texture. The specular color and clearcoat setters below follow the same
        // pattern.
        useSpecularTextureParameter.SetValue(texture is not null);
        specularTextureParameter.SetValue(texture);
    }

    public void SetSpecularColorTexture(TextureS texture)
    {
        useSpecularColorTextureParameter.SetValue(texture is not null);
        specularColorTextureParameter.SetValue(texture);
    }

    /// <summary>
    /// Only binds transmission_texture; no use flag is written alongside it.
    /// </summary>
    public void SetTransmissionTexture(TextureS texture)
    {
        transmissionTextureParameter.SetValue(texture);
    }

    public void SetClearcoatTexture(TextureS texture)
    {
        useClearcoatTextureParameter.SetValue(texture is not null);
        // Clearcoat, clearcoat roughness and clearcoat normal textures each have their own use
        // flag, so any subset of them can be bound.
        clearcoatTextureParameter.SetValue(texture);
    }

    public void SetClearcoatRoughnessTexture(TextureS texture)
    {
        useClearcoatRoughnessTextureParameter.SetValue(texture is not null);
        clearcoatRoughnessTextureParameter.SetValue(texture);
    }

    public void SetClearcoatNormalTexture(TextureS texture)
    {
        useClearcoatNormalTextureParameter.SetValue(texture is not null);
        clearcoatNormalTextureParameter.SetValue(texture);
    }

    protected override void PostApply(DirtyFlag dirtyFlags)
    {
        // Returning early when World is not flagged avoids a 4x4 inversion on every apply. The
        // matrix written after the last world change is left as it is.
        if (!dirtyFlags.HasFlag(DirtyFlag.World))
            return;

        // The inverse transpose keeps normals perpendicular to surfaces under non-uniform scale.
        // For example, a world scale of (2, 1, 1) gives a matrix that scales x by 0.5, so a normal
        // along x shrinks while the surface stretches.
        worldInverseTransposeMatrix = Matrix.Transpose(Matrix.Invert(World));
        worldInverseTransposeParameter.SetValue(worldInverseTransposeMatrix);
    }

    /// <summary>
    /// Looks up every uniform once by name and wraps it. Property names and uniform names differ in
    /// places: CameraPosition maps to eye_position, MetallicRoughnessTexture to pbr_texture,
    /// MaterialUV to pbr_uv and ClearcoatUV to cc_uv. This list is the reference for which uniform
    /// each property drives.
    /// </summary>
    protected BSDFShader(GraphicsApi graphics, byte[] bytecode) : base(graphics, bytecode)
    {
        // world_inverse_transpose has no public property; only PostApply writes it.
        worldInverseTransposeParameter = new NullableEffectParameter(ParameterOf("world_inverse_transpose"));
        cameraPositionParameter = new NullableEffectParameter(ParameterOf("eye_position"));
        alphaCutoffParameter = new NullableEffectParameter(ParameterOf("pbr_alpha_cutoff"));
        metallicFactorParameter = new NullableEffectParameter(ParameterOf("pbr_metallic_factor"));
        roughnessFactorParameter = new NullableEffectParameter(ParameterOf("pbr_roughness_factor"));
        normalScaleParameter = new NullableEffectParameter(ParameterOf("pbr_normal_scale"));
        occlusionStrengthParameter = new NullableEffectParameter(ParameterOf("pbr_occlusion_strength"));
        emissiveFactorParameter = new NullableEffectParameter(ParameterOf("pbr_emissive_factor"));
        specularFactorParameter = new NullableEffectParameter(ParameterOf("pbr_specular_factor"));
        specularColorFactorParameter = new NullableEffectParameter(ParameterOf("pbr_specular_color_factor"));
        iorParameter = new NullableEffectParameter(ParameterOf("pbr_ior"));
        useNormalMapParameter = new NullableEffectParameter(ParameterOf("pbr_use_normal_map"));
        useOcclusionMapParameter = new NullableEffectParameter(ParameterOf("pbr_use_occlusion_map"));
        useEmissiveMapParameter = new NullableEffectParameter(ParameterOf("pbr_use_emissive_map"));
        useIorParameter = new NullableEffectParameter(ParameterOf("pbr_use_ior_ext"));
        alphaModeParameter = new NullableEffectParameter(ParameterOf("pbr_alpha_mode"));
        doubleSidedParameter = new NullableEffectParameter(ParameterOf("pbr_double_sided"));
        useSpecularParameter = new NullableEffectParameter(ParameterOf("pbr_use_specular_ext"));
        useSpecularColorTextureParameter = new NullableEffectParameter(ParameterOf("pbr_use_specular_color_texture"));
        useSpecularTextureParameter = new NullableEffectParameter(ParameterOf("pbr_use_specular_texture"));
        useClearcoatParameter = new NullableEffectParameter(ParameterOf("pbr_use_clearcoat_ext"));
        useClearcoatTextureParameter = new NullableEffectParameter(ParameterOf("pbr_use_clearcoat_texture"));
        useClearcoatRoughnessTextureParameter = new NullableEffectParameter(ParameterOf("pbr_use_clearcoat_roughness_texture"));
        useClearcoatNormalTextureParameter = new NullableEffectParameter(ParameterOf("pbr_use_clearcoat_normal_texture"));
        clearcoatFactorParameter = new NullableEffectParameter(ParameterOf("pbr_clearcoat_factor"));
        clearcoatRoughnessFactorParameter = new NullableEffectParameter(ParameterOf("pbr_clearcoat_roughness_factor"));
        useTransmissionParameter = new NullableEffectParameter(ParameterOf("pbr_use_transmission_ext"));
        transmissionFactorParameter = new NullableEffectParameter(ParameterOf("pbr_transmission_factor"));
        normalUvParameter = new NullableEffectParameter(ParameterOf("normal_uv"));
        materialUvParameter = new NullableEffectParameter(ParameterOf("pbr_uv"));
        occlusionUvParameter = new NullableEffectParameter(ParameterOf("occlusion_uv"));
        emissiveUvParameter = new NullableEffectParameter(ParameterOf("emissive_uv"));
        specularUvParameter = new NullableEffectParameter(ParameterOf("specular_uv"));
        specularColorUvParameter = new NullableEffectParameter(ParameterOf("specular_color_uv"));
        transmissionUvParameter = new NullableEffectParameter(ParameterOf("transmission_uv"));
        clearcoatUvParameter = new NullableEffectParameter(ParameterOf("cc_uv"));
        pbrTextureParameter = new NullableEffectParameter(ParameterOf("pbr_texture"));
        normalTextureParameter = new NullableEffectParameter(ParameterOf("normal_texture"));
        occlusionTextureParameter = new NullableEffectParameter(ParameterOf("occlusion_texture"));
        emissiveTextureParameter = new NullableEffectParameter(ParameterOf("emissive_texture"));
        specularTextureParameter = new NullableEffectParameter(ParameterOf("specular_texture"));
        specularColorTextureParameter = new NullableEffectParameter(ParameterOf("specular_color_texture"));
        transmissionTextureParameter = new NullableEffectParameter(ParameterOf("transmission_texture"));
        clearcoatNormalTextureParameter = new NullableEffectParameter(ParameterOf("clearcoat_normal_texture"));
        clearcoatRoughnessTextureParameter = new NullableEffectParameter(ParameterOf("clearcoat_roughness_texture"));
        clearcoatTextureParameter = new NullableEffectParameter(ParameterOf("clearcoat_texture"));
        useLightingParameter = new NullableEffectParameter(ParameterOf("use_lighting"));
        debugBaseParameter = new NullableEffectParameter(ParameterOf("debug_base"));
        debugUvsParameter = new NullableEffectParameter(ParameterOf("debug_uvs"));
        debugNormalParameter =  new NullableEffectParameter(ParameterOf("debug_normal"));
        debugEmissiveParameter = new NullableEffectParameter(ParameterOf("debug_emissive"));
        debugMetalnessParameter = new NullableEffectParameter(ParameterOf("debug_metalness"));
        debugRoughnessParameter = new NullableEffectParameter(ParameterOf("debug_roughness"));
        debugSpecularParameter = new NullableEffectParameter(ParameterOf("debug_specular"));
        debugSpecularColorParameter = new NullableEffectParameter(ParameterOf("debug_specular_color"));
        debugTransmissionParameter = new NullableEffectParameter(ParameterOf("debug_transmission"));
        debugClearcoatParameter = new NullableEffectParameter(ParameterOf("debug_clearcoat"));
        debugOcclusionParameter = new NullableEffectParameter(ParameterOf("debug_occlusion"));

        // Maps three extension names to their boolean switches in the base class's
        // ExtensionParameterMap. The keys follow glTF material extension names, and each entry
        // points at the same wrapper that the matching Use property writes.
        ExtensionParameterMap["KHR_materials_clearcoat"] = useClearcoatParameter;
        ExtensionParameterMap["KHR_materials_specular"] = useSpecularParameter;
        ExtensionParameterMap["KHR_materials_transmission"] = useTransmissionParameter;

        // The primary light's enabled switch is pbr_use_lighting, separate from the use_lighting
        // uniform behind LightingEnabled. Its position reaches the shader only through
        // ShaderLight.OnApply.
        primaryLight = new ShaderLight(ParameterOf("pbr_light_position"), ParameterOf("pbr_light_color"),
            ParameterOf("pbr_light_intensity"), ParameterOf("pbr_use_lighting"));
        // The ambient light has no position or enabled uniform. ShaderLight.OnApply skips the null
        // position through its null-conditional call, and the null enabled parameter is handed to
        // a NullableEffectParameter wrapper.
        AmbientLight = new ShaderLight(null, ParameterOf("ambient_light_color"), ParameterOf("ambient_light_intensity"), null);
    }
}
