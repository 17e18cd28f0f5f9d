/*
 * Names primitive modes by their GL numbers; TriangleList is an alias with the same value as
 * Triangles.
 */
namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

/// <summary>
/// GL primitive modes.
/// </summary>
public enum GLPrimitiveType
{
    Points = 0x0000,
    Lines = 0x0001,
    LineStrip = 0x0003,
    Triangles = 0x0004,
    TriangleStrip = 0x0005,
    TriangleList = Triangles
}
