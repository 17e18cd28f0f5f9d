/*
 * Typed IShaderExtension whose default untyped Apply returns false for null or any shader that is
 * not a T. Otherwise it calls the typed Apply and returns true.
 */
using Lycoris.Backend.Platform.OpenGL;

namespace Lycoris.Graphics.Shader;

public interface IShaderExtension<in T>: IShaderExtension where T: ShaderPrincipal
{
    void Apply(T shader);

    bool IShaderExtension.Apply(ShaderPrincipal shader)
    {
        if (shader is not T shaderPrincipal)
        {
            return false;
        }

        Apply(shaderPrincipal);

        return true;
    }
}
