/*
 * A minimal shader whose matrices, flags and alpha are plain properties; only the combined
 * world-view-projection matrix and the base texture reach the effect. The constructor looks up
 * these parameters once and wraps the first directional light's parameters as the primary light.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Shader;

public class TestShader : CustomShader
{
    public override Matrix Projection { get; set; }
    public override Matrix View { get; set; }
    public override Matrix World { get; set; }
    public override bool LightingEnabled { get; set; }

    public override IShaderLight PrimaryLight => light;

    public override Texture BaseTexture
    {
        get => textureParameter.GetValueTexture2D();
        set => textureParameter.SetValue(value);
    }

    public override bool TextureEnabled { get; set; }
    public override bool VertexColorEnabled { get; set; }
    public override float Alpha { get; set; }
    
    private IShaderLight light = null!;
    private Matrix worldViewProjection;

    private EffectParameter worldViewProjectionParameter = null!;
    private EffectParameter textureParameter = null!;

    public TestShader(byte[] bytecode) : base(bytecode) => SetupParameters();

    protected override void OnApply()
    {
        // Row-vector order puts world first, then view, then projection; the product is recomputed
        // on every apply.
        worldViewProjectionParameter.SetValue(World * View * Projection);
    }

    private void SetupParameters()
    {
        light = new DirectionalShaderLight(
            new DirectionalLight(
                Parameters["DirLight0Direction"],
                Parameters["DirLight0DiffuseColor"],
                Parameters["DirLight0SpecularColor"],
                null
            )
        );

        worldViewProjectionParameter = Parameters["world_view_projection_matrix"];
        textureParameter = Parameters["base_texture"];
    }

}
