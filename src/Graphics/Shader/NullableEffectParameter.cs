/*
 * Wraps a GLShader.Parameter so that every write becomes a no-op when !parameter was true at
 * construction. Each SetValue overload checks that cached flag before delegating to the base
 * implementation. Target forwards to the wrapped parameter's Target, or yields null when the
 * wrapped reference itself is null. Reads are not overridden and go through the base class.
 */
using Lycoris.Backend.Platform.OpenGL;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using Texture = Microsoft.Xna.Framework.Graphics.Texture;

namespace Lycoris.Graphics.Shader;

public class NullableEffectParameter(GLShader.Parameter parameter) : GLShader.Parameter
{
    /// <summary>
    /// Computed once, so each later write costs a single field check.
    /// </summary>
    private readonly bool isNull = !parameter;

    /// <summary>
    /// Writes in the base class presumably go through Target, which is why a null wrapped parameter
    /// surfaces here as a null Target.
    /// </summary>
    protected internal override Microsoft.Xna.Framework.Graphics.EffectParameter? Target => parameter?.Target;

    public override void SetValue(int[] value)
    {
        if (!isNull)
            base.SetValue(value);
    }
    
    public override void SetValue(bool value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(float value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Texture? value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector2 value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector3 value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector4 value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector2[] value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector3[] value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Vector4[] value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override void SetValue(Matrix value)
    {
        if (!isNull) 
            base.SetValue(value);
    }

    public override string ToString()
    {
        // Marks the text so a wrapped parameter can be told apart from a plain one when printed.
        return $"Nullable({parameter})";
    }
}
