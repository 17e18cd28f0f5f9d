/*
 * Renders geometry with a precompiled engine shader whose parameters are found by name in the
 * constructor. Colour, texture, alpha and vertex-colour settings are written to the shader as soon
 * as they are set. Matrix setters only store the value and set a dirty bit. OnLycorisApply later
 * folds the dirty bits into a single world-view-projection upload and a light update, hands the
 * bits to PostApply, and then clears them.
 */
using Lycoris.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Shader;

/// <summary>
/// A shader generically made to render a simple texture. This bytecode is already compiled with the Lycoris engine, so doesn't need further compilation.
/// </summary>
public class BasicShader : CustomShader
{
    /// <summary>
    /// Cached copies let the getters answer without reading the shader back; they stay in step only
    /// if the flags are changed through the setters.
    /// </summary>
    private bool textureEnabled;
    private bool useBaseColor;
    /// <summary>
    /// Cached world*view product, so a projection-only change can skip one matrix multiply.
    /// </summary>
    private Matrix worldView;
    /// <summary>
    /// Last uploaded world-view-projection, protected so subclasses can reuse it in PostApply.
    /// </summary>
    protected Matrix WorldViewProjection;

    private readonly NullableEffectParameter alphaParameter;
    private readonly NullableEffectParameter useVertexColorParameter;
    private readonly NullableEffectParameter useBaseColorParameter;
    private readonly NullableEffectParameter baseColorParameter;
    private readonly NullableEffectParameter useTextureParameter;
    private readonly NullableEffectParameter textureParameter;
    private readonly NullableEffectParameter worldViewProjectionParameter;

    public override Matrix View
    {
        get => view;
        set
        {
            view = value;
            dirtyFlags |= DirtyFlag.View;
        }
    }

    public override Matrix Projection
    {
        get => projection;
        set
        {
            projection = value;
            dirtyFlags |= DirtyFlag.Projection;
        }
    }

    public override Matrix World
    {
        get => world;
        set
        {
            world = value;
            dirtyFlags |= DirtyFlag.World;
        }
    }

    public override bool TextureEnabled
    {
        get => textureEnabled;
        set
        {
            useTextureParameter.SetValue(value);
            textureEnabled = value;
        }
    }

    public bool UseBaseColor
    {
        get => useBaseColor;
        set
        {
            useBaseColorParameter.SetValue(value);
            useBaseColor = value;
        }
    }

    public override float Alpha
    {
        get => alphaParameter.GetValueSingle();
        set => alphaParameter.SetValue(value);
    }

    public override Texture BaseTexture
    {
        get => textureParameter.GetValueTexture();
        set => SetBaseTexture(value);
    }

    /// <summary>
    /// Reads the cached Color rather than the shader parameter, so it stays correct even when
    /// colour use is disabled.
    /// </summary>
    public Color BaseColor
    {
        get => this.baseColor;
        set => SetBaseColor(value);
    }

    public override bool LightingEnabled { get; set; }
    public override IShaderLight PrimaryLight { get; }

    public override bool VertexColorEnabled
    {
        get => useVertexColorParameter.GetValueBoolean();
        set => useVertexColorParameter.SetValue(value);
    }

    /// <summary>
    /// Falls back to the engine's graphics API when none is given, but always takes the bytecode
    /// from the engine's shader set.
    /// </summary>
    public BasicShader(GraphicsApi? graphics = default) : this(graphics ?? Engine.Graphics, Engine.Graphics.Shaders.BasicShaderBytecode) {   }

    /// <summary>
    /// Passing enable false uploads the texture without switching on texture use in the shader.
    /// </summary>
    public void SetBaseTexture(Texture baseTexture, bool enable = true)
    {
        textureParameter.SetValue(baseTexture);
        if (enable)
            TextureEnabled = true;
    }

    public void SetBaseColor(Color color, bool enable = true)
    {
        baseColor = color;
        baseColorParameter.SetValue(color.ToVector4());
        if (enable)
            UseBaseColor = true;
    }

    /// <summary>
    /// Expects components in the 0 to 1 range of Color, so that the cached Color matches the
    /// uploaded vector.
    /// </summary>
    public void SetBaseColor(Vector4 color, bool enable = true)
    {
        baseColor = new Color(color.X, color.Y, color.Z, color.W);
        baseColorParameter.SetValue(color);
        if (enable)
            UseBaseColor = true;
    }

    protected override void OnApply()
    {
        OnLycorisApply();
    }

    protected internal override void OnLycorisApply()
    {
        // Shader parameters are already set by BasicShader, now
        // we need to check for any dirty flags and apply them here.
        if (dirtyFlags.HasFlag(DirtyFlag.World) || dirtyFlags.HasFlag(DirtyFlag.View))
        {
            // World or view changed, so the cached product is stale and both multiplies are
            // needed.
            worldView = world * view;
            WorldViewProjection = (worldView * projection);
            worldViewProjectionParameter.SetValue(WorldViewProjection);
        }
        else if (dirtyFlags.HasFlag(DirtyFlag.Projection))
        {
            // Only projection changed: reuse worldView from an earlier apply. It is always set by
            // then because dirtyFlags starts as All, so the first apply takes the branch above.
            WorldViewProjection = worldView * projection;
            worldViewProjectionParameter.SetValue(WorldViewProjection);
        }

        // The primary light is updated with the view-projection matrix.
        if (PrimaryLight is { })
            if (dirtyFlags.HasFlag(DirtyFlag.View) || dirtyFlags.HasFlag(DirtyFlag.Projection) 
                || PrimaryLight.PositionDirty)
                PrimaryLight.OnApply(view * projection);
        // Subclasses see the flags of this apply before they are cleared.
        PostApply(dirtyFlags);
        dirtyFlags = DirtyFlag.None;
    }

    protected virtual void PostApply(DirtyFlag dirtyFlags) {   }

    private Matrix view = Matrix.Identity;
    private Matrix projection = Matrix.Identity;
    private Matrix world = Matrix.Identity;
    private Color baseColor = Color.White;
    /// <summary>
    /// Starting at All makes the first apply upload every matrix even if no setter was called.
    /// </summary>
    private DirtyFlag dirtyFlags = DirtyFlag.All;

    protected BasicShader(GraphicsApi graphics, byte[] bytecode) : base(graphics, bytecode)
    {
        alphaParameter = new(ParameterOf("alpha"));
        useVertexColorParameter = new(ParameterOf("use_vertex_color"));
        useBaseColorParameter = new(ParameterOf("use_base_color"));
        baseColorParameter = new(ParameterOf("base_color"));
        useTextureParameter = new(ParameterOf("use_base_texture"));
        textureParameter = new(ParameterOf("base_texture"));
        worldViewProjectionParameter = new(ParameterOf("world_view_projection_matrix"));
        // Starts fully opaque instead of relying on the shader's default.
        Alpha = 1;
    }

    /// <summary>
    /// Bit flags so several pending changes combine: setting View then World gives 0b101.
    /// </summary>
    [Flags]
    protected enum DirtyFlag : int
    {
        None,
        View = 1 << 0,
        Projection = 1 << 1,
        World = 1 << 2,
        All = View | Projection | World,
    }
}
