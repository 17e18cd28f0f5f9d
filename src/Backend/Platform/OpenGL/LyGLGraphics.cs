/*
 * Reads bound GL state through a GetInteger method found by reflection on LyGLApi.GL, and converts
 * between MonoGame's PrimitiveType and GLPrimitiveType. The two conversions invert each other over
 * the five modes both sides name; any other value throws ArgumentOutOfRangeException.
 */
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Reflections;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Platform.OpenGL;

/// <summary>
/// GL state queries and conversions between MonoGame's and GL's names.
/// </summary>
public static class LyGLGraphics
{
    /// <summary>
    /// Resolved once, in the static initialiser, and shared by every query here.
    /// </summary>
    private static readonly StaticMethod GetInteger = Methods.FindStatic(LyGLApi.GL, "GetInteger");

    /// <summary>
    /// The name of the texture bound to the active unit for that kind of texture.
    /// </summary>
    public static int GetBoundTexture(TextureType type)
    {
        // The result comes back in the second slot, which starts at 0 and is read after Invoke, so
        // the call must write its out value into the array.
        var args = new object?[] { type, 0 };
        GetInteger.Invoke(args);
        return (int)args[1]!;
    }

    public static GLPrimitiveType ConvertPrimitiveType(PrimitiveType type) => type switch
    {
        PrimitiveType.PointList => GLPrimitiveType.Points,
        PrimitiveType.LineList => GLPrimitiveType.Lines,
        PrimitiveType.LineStrip => GLPrimitiveType.LineStrip,
        PrimitiveType.TriangleList => GLPrimitiveType.Triangles,
        PrimitiveType.TriangleStrip => GLPrimitiveType.TriangleStrip,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };

    /// <summary>
    /// TriangleList is an alias of Triangles, so it also maps back to PrimitiveType.TriangleList.
    /// </summary>
    public static PrimitiveType ConvertPrimitiveType(GLPrimitiveType type) => type switch
    {
        GLPrimitiveType.Points => PrimitiveType.PointList,
        GLPrimitiveType.Lines => PrimitiveType.LineList,
        GLPrimitiveType.LineStrip => PrimitiveType.LineStrip,
        GLPrimitiveType.Triangles => PrimitiveType.TriangleList,
        GLPrimitiveType.TriangleStrip => PrimitiveType.TriangleStrip,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
