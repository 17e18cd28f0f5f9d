/*
 * Adapts an XNA DirectionalLight to IShaderLight by forwarding state to the wrapped light rather
 * than to shader uniforms. The interface's Position is reused as the light direction, Color writes
 * both diffuse and specular color, and Intensity is only stored on this adapter. Since the wrapped
 * light holds every value, OnApply does nothing and PositionDirty is always false.
 */
using Lycoris.Backend.Platform.OpenGL;
using DirectionalLight = Microsoft.Xna.Framework.Graphics.DirectionalLight;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace Lycoris.Graphics.Shader;

public class DirectionalShaderLight : IShaderLight
{
    private DirectionalLight light;

    public DirectionalShaderLight(DirectionalLight directionalLight)
    {
        light = directionalLight;
    }

    public bool Enabled
    {
        get => light.Enabled;
        set => light.Enabled = value;
    }

    public Vector3 Position
    {
        get => light.Direction;
        set => light.Direction = value;
    }

    public Vector3 Color
    {
        get => light.DiffuseColor;
        set
        {
            light.DiffuseColor = value;
            light.SpecularColor = value;
        }
    }

    /// <summary>
    /// Light intensity
    /// </summary>
    public float Intensity
    {
        get;
        set;
    }
    
    public bool PositionDirty => false;

    public void OnApply(Matrix viewProjectionMatrix)
    { }
}
