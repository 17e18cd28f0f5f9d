/*
 * Binds a light's color, intensity, enabled flag and position to shader parameters. Color,
 * intensity and enabled are written to their parameters immediately. The position lives in a field
 * and reaches the shader only when OnApply transforms it by the given view-projection matrix.
 * PositionDirty lets callers see whether the position changed since the last OnApply.
 */
using Lycoris.Backend.Platform.OpenGL;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace Lycoris.Graphics.Shader;

public class ShaderLight : IShaderLight
{
    public ShaderLight(GLShader.Parameter positionParameter, GLShader.Parameter colorParameter,
        GLShader.Parameter intensityParameter, GLShader.Parameter enabledParameter)
    {
        this.positionParameter = positionParameter;
        this.colorParameter = colorParameter;
        this.intensityParameter = intensityParameter;
        // Only the enabled parameter is wrapped. A light built with a null enabled parameter, as
        // the ambient light is, therefore sends its Enabled writes through
        // NullableEffectParameter's isNull check.
        this.enabledParameter = new NullableEffectParameter(enabledParameter);
    }

    /// <summary>
    /// Light enabled flag
    /// </summary>
    public bool Enabled
    {
        get => enabledParameter.GetValueBoolean();
        set => enabledParameter.SetValue(value);
    }

    /// <summary>
    /// Light position
    /// </summary>
    public Vector3 Position
    {
        get => position;
        set
        {
            // The |= keeps the flag set once raised. Assigning (1,2,3) when the position is
            // already (1,2,3) leaves it unchanged, assigning (1,2,4) afterward raises it, and only
            // OnApply lowers it.
            PositionDirty |= value != position;
            position = value;
        }
    }

    /// <summary>
    /// Light color
    /// </summary>
    public Vector3 Color
    {
        get => colorParameter.GetValueVector3();
        set => colorParameter.SetValue(value);
    }

    /// <summary>
    /// Light intensity
    /// </summary>
    public float Intensity
    {
        get => intensityParameter.GetValueSingle();
        set => intensityParameter.SetValue(value);
    }

    /// <summary>
    /// Applies shader values
    /// </summary>
    /// <param name="viewProjectionMatrix">View Projection Matrix</param>
    public void OnApply(Matrix viewProjectionMatrix)
    {
        // The position is transformed as a point, so the matrix's translation counts. For a light
        // with no position parameter the null-conditional call skips the write, yet PositionDirty
        // is still cleared.
        positionParameter?.SetValue(Vector3.Transform(position, viewProjectionMatrix));
        PositionDirty = false;
    }

    private Vector3 position = Vector3.Zero;

    /// <summary>
    /// Starts true, so a new light reports its position as pending until the first OnApply.
    /// </summary>
    public bool PositionDirty { get; private set; } = true;

    private readonly GLShader.Parameter positionParameter;
    private readonly GLShader.Parameter colorParameter;
    private readonly GLShader.Parameter intensityParameter;
    private readonly NullableEffectParameter enabledParameter;
}
