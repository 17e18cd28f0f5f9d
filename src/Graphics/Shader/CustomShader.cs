/*
 * Abstract ShaderPrincipal subclass that only forwards effect bytecode, with or without a graphics
 * API, to the base constructors.
 */
using Lycoris.Backend.Platform.OpenGL;

namespace Lycoris.Graphics.Shader;

public abstract class CustomShader : ShaderPrincipal
{
    protected CustomShader(byte[] bytecode) : base(bytecode)
    { }

    protected CustomShader(GraphicsApi graphics, byte[] bytecode) : base(graphics, bytecode)
    { }
}
