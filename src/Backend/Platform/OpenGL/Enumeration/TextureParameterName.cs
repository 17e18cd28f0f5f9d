/*
 * Texture parameter names by GL number: the two filters, S and T wrapping, and the base and max
 * mip levels.
 */
namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

/// <summary>
/// GL texture parameters.
/// </summary>
public enum TextureParameterName
{
    TextureMagFilter = 0x2800,
    TextureMinFilter = 0x2801,
    TextureWrapS = 0x2802,
    TextureWrapT = 0x2803,
    TextureBaseLevel = 0x813C,
    TextureMaxLevel = 0x813D
}
