/*
 * Material holding lighting colours, opacity, an optional texture and an illumination type, which
 * Apply copies onto a BeShader before drawing. Opacity and Refraction are checked by their
 * setters, while the public fields take any value. IlluminationType picks one of three modes:
 * unlit, lit without the directional light, or lit with a white directional light plus the
 * shader's default lighting.
 */
using System;
using System.Collections.Generic;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Material;

public class SimpleMaterial(string? name = null) : IMaterial
{
    /// <summary>
    /// Builds a new material on every read, so changes to one result don't carry over to the next.
    /// </summary>
    public static SimpleMaterial Default => CreateDefaultMaterial();

    public string? Name { get; set; } = name;
    public Vector3 AmbientColor;
    public Vector3 DiffuseColor;
    public Vector3 SpecularColor;
    public Vector3 EmissiveColor;

    public float SpecularExponent;

    private float opacity = 1;

    public float Opacity
    {
        get => opacity;
        set => SetOpacity(value);
    }

    public Vector3? TransmissionFilterColor;

    private float refraction;

    public float Refraction
    {
        get => refraction;
        set => SetRefraction(value);
    }

    public Texture? Texture { get; set; }

    public int IlluminationType;

    public int DrawOrder { get; set; }

    public Vector3 TextureScale;

    public List<IMaterialExtension> Extensions { get; } = [];

    public void SetOpacity(float value)
    {
        // Zero is accepted; only negative opacity throws.
        if (value < 0)
            throw new ArgumentException("Opacity must be greater than zero.");

        opacity = value;
    }

    public void SetRefraction(float value)
    {
        // Both bounds are accepted: 0.001 and 10 pass, while 0.0009 throws.
        if (value < 0.001f || value > 10)
            throw new ArgumentException("Refraction must be between 0.001 and 10.");

        refraction = value;
    }

    public ShaderPrincipal Apply(ShaderPrincipal shaderPrincipal)
    {
        // Throws InvalidCastException for any ShaderPrincipal that isn't a BeShader.
        var shader = (BeShader)shaderPrincipal;

        shader.AmbientLightColor = AmbientColor;
        shader.DiffuseColor = DiffuseColor;
        shader.SpecularColor = SpecularColor;
        shader.SpecularPower = SpecularExponent;
        shader.EmissiveColor = EmissiveColor;
        shader.Alpha = opacity;
        shader.BaseTexture = Texture;
        // Set after the texture, whose setter turns texturing on, so a material without map_Kd
        // shows its plain colours.
        shader.TextureEnabled = Texture != null;


        // Any other value leaves the shader's lighting switches as they were.
        switch (IlluminationType)
        {
            case 0:
                shader.LightingEnabled = false;
                shader.DirectionalLight0.Enabled = false;
                break;
            case 1:
                shader.LightingEnabled = true;
                shader.DirectionalLight0.Enabled = false;
                break;
            case 2:
                shader.LightingEnabled = true;
                shader.DirectionalLight0.Enabled = true;
                shader.DirectionalLight0.DiffuseColor = new Vector3(1f);
                shader.DirectionalLight0.Direction = new Vector3(1, -1, -1);
                shader.DirectionalLight0.SpecularColor = new Vector3(1f);
                shader.EnableDefaultLighting();
                break;
        }

        return shader;
    }
    
    
    /// <summary>
    /// Illumination type 2 turns on lighting with the directional light; all colours stay at zero.
    /// </summary>
    private static SimpleMaterial CreateDefaultMaterial()
    {
        return new SimpleMaterial("Default")
        {
            IlluminationType = 2
        };
    }
}
