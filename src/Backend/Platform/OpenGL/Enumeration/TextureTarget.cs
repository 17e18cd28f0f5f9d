namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

/// <summary>
/// GL texture targets, with the values of MonoGame's own enum.
/// </summary>
public enum TextureTarget
{
    Texture2D = 0x0DE1
}
