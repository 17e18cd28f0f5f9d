/*
 * Drives a MonoGame BasicEffect while also writing selected values straight to the effect's GL
 * shader parameters, found by name. Most properties simply read and write the wrapped effect. Each
 * matrix setter first updates the effect, then recomputes the inverse-transpose world, the
 * world-view-projection and the eye position from the effect's matrices, and writes them to the GL
 * parameters. The constructors must fetch all parameter handles before any matrix is set.
 */
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Shader;

/// <summary>
/// A shader generically made to render a simple texture.
/// Unlike <see cref="BasicShader"/>, this does NOT compile its source internally and <i>merely</i> applies the it.
/// </summary>
public class BeShader : ShaderPrincipal, IEffectLights, IEffectFog
{
    /// <summary>
    /// Handle for the effect's "Texture" parameter; BaseTexture reads and writes through it rather
    /// than through the effect.
    /// </summary>
    private readonly GLShader.Parameter textureParameter = null!;
    /// <summary>
    /// The wrapped effect holds the authoritative matrices, colours, fog and lighting state.
    /// </summary>
    private readonly BasicEffect effect;

    /// <summary>
    /// Assigned by LoadParams rather than at declaration, since they come from the base class's
    /// parameter lookup after construction begins.
    /// </summary>
    private GLShader.Parameter diffuseColorParam = null!;
    private GLShader.Parameter emissiveColorParam = null!;
    private GLShader.Parameter specularColorParam = null!;
    private GLShader.Parameter specularPowerParam = null!;
    private GLShader.Parameter eyePositionParam = null!;
    private GLShader.Parameter fogColorParam = null!;
    private GLShader.Parameter fogVectorParam = null!;
    private GLShader.Parameter worldParam = null!;
    private GLShader.Parameter worldInverseTransposeParam = null!;
    private GLShader.Parameter worldViewProjParam = null!;

    public override Matrix Projection
    {
        get => effect.Projection;
        set
        {
            effect.Projection = value;
            // Runs after the effect is updated, because the recalculation reads the matrices back
            // from the effect.
            RecalculateWorldViewInverse();
        }
    }

    public override Matrix View
    {
        get => effect.View;
        set
        {
            effect.View = value;
            RecalculateWorldViewInverse();
        }
    }

    public override Matrix World
    {
        get => effect.World;
        set
        {
            // The World parameter is written directly as well, since RecalculateWorldViewInverse
            // only writes derived matrices.
            worldParam.SetValue(value);
            effect.World = value;
            RecalculateWorldViewInverse();
        }
    }

    public void EnableDefaultLighting() => effect.EnableDefaultLighting();

    public Vector3 AmbientLightColor
    {
        get => effect.AmbientLightColor;
        set => effect.AmbientLightColor = value;
    }

    public DirectionalLight DirectionalLight0 => effect.DirectionalLight0;
    public DirectionalLight DirectionalLight1 => effect.DirectionalLight1;
    public DirectionalLight DirectionalLight2 => effect.DirectionalLight2;

    /// <summary>
    /// Wraps the first directional light in a new object on every read, so changes go to the
    /// effect's light rather than to a stored copy.
    /// </summary>
    public override IShaderLight PrimaryLight => new DirectionalShaderLight(DirectionalLight0);

    public override Texture BaseTexture
    {
        get => textureParameter.GetValueTexture();
        set => SetTexture(value);
    }

    public override bool TextureEnabled
    {
        get => effect.TextureEnabled;
        set => effect.TextureEnabled = value;
    }

    public override bool VertexColorEnabled
    {
        get => effect.VertexColorEnabled;
        set => effect.VertexColorEnabled = value;
    }

    public override bool LightingEnabled
    {
        get => effect.LightingEnabled;
        set => effect.LightingEnabled = value;
    }

    public Vector3 FogColor
    {
        get => effect.FogColor;
        set => effect.FogColor = value;
    }

    public bool FogEnabled
    {
        get => effect.FogEnabled;
        set => effect.FogEnabled = value;
    }

    public float FogEnd
    {
        get => effect.FogEnd;
        set => effect.FogEnd = value;
    }

    public float FogStart
    {
        get => effect.FogStart;
        set => effect.FogStart = value;
    }

    public override float Alpha
    {
        get => effect.Alpha;
        set => effect.Alpha = value;
    }

    public Vector3 DiffuseColor
    {
        get => effect.DiffuseColor;
        set => effect.DiffuseColor = value;
    }

    public Vector3 SpecularColor
    {
        get => effect.SpecularColor;
        set => effect.SpecularColor = value;
    }
    public float SpecularPower
    {
        get => effect.SpecularPower;
        set => effect.SpecularPower = value;
    }

    public Vector3 EmissiveColor
    {
        get => effect.EmissiveColor;
        set => effect.EmissiveColor = value;
    }

    public BeShader(BasicEffect effect) : base(effect)
    {
        this.effect = effect;
        textureParameter = ParameterOf("Texture");
        LoadParams();
    }

    /// <summary>
    /// Builds a fresh BasicEffect on the given device, or on the engine's device when none is
    /// given.
    /// </summary>
    public BeShader(GraphicsDevice? device = null) 
        // Pass on the Lycoris engine's GraphicsDevice...
        : this(new BasicEffect(device ?? Engine.Graphics.Device))
    {
        textureParameter = ParameterOf("Texture");
        LoadParams();
    }

    public void SetTexture(Texture texture)
    {
        // Texture use is switched on before the texture is bound, so setting BaseTexture always
        // enables texturing.
        TextureEnabled = true;
        textureParameter.SetValue(texture);
    }

    private void LoadParams()
    {
        diffuseColorParam = ParameterOf("DiffuseColor");
        emissiveColorParam = ParameterOf("EmissiveColor");
        specularColorParam = ParameterOf("SpecularColor");
        specularPowerParam = ParameterOf("SpecularPower");
        eyePositionParam = ParameterOf("EyePosition");
        fogColorParam = ParameterOf("FogColor");
        fogVectorParam = ParameterOf("FogVector");
        worldParam = ParameterOf("World");
        worldInverseTransposeParam = ParameterOf("WorldInverseTranspose");
        worldViewProjParam = ParameterOf("WorldViewProj");
    }

    /// <summary>
    /// Inverting the view gives the camera-to-world transform, so its translation is the eye's
    /// world position. For example, a view made by Matrix.CreateLookAt from (0,0,10) yields
    /// EyePosition (0,0,10). The inverse-transpose of World transforms normals correctly under
    /// non-uniform scale.
    /// </summary>
    private void RecalculateWorldViewInverse()
    {
        worldInverseTransposeParam.SetValue(Matrix.Invert(Matrix.Transpose(World)));
        worldViewProjParam.SetValue(World * View * Projection);

        var eyeTransform = Matrix.Invert(View);
        eyePositionParam.SetValue(eyeTransform.Translation);
    }
}
