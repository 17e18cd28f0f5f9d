/*
 * Reads a GL shader parameter's value as TextureS through its GetDynamic method.
 */
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Graphics;

namespace Lycoris.Util;

public static class EffectParameterExtensions
{
    public static TextureS GetValueTextureS(this GLShader.Parameter parameter)
    {
        return parameter.GetDynamic<TextureS>();
    }
}
