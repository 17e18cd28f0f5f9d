namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

/// <summary>
/// Kinds of texture, each valued as the GL query for the texture bound to its target.
/// </summary>
public enum TextureType
{
    Texture2D = 0x8069
}
