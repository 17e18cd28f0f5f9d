/*
 * Converts a TextureTarget to a TextureType; only Texture2D converts, and any other target throws
 * ArgumentOutOfRangeException.
 */
namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

public static class TextureTargetExtensions
{
    public static TextureType ToTextureType(this TextureTarget target) => target switch
    {
        TextureTarget.Texture2D => TextureType.Texture2D,
        _ => throw new ArgumentOutOfRangeException(nameof(target), target, null)
    };
}
