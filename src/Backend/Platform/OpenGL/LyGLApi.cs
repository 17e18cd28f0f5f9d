using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Reflections;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Backend.Platform.OpenGL;

/// <summary>
/// GL calls through MonoGame's own loaded entry points (the static delegates of its internal
/// MonoGame.OpenGL.GL). Call them on the main thread, where the GL context is current.
/// </summary>
public static class LyGLApi
{
    internal static readonly Type GL = LyBackend.Dependencies.MonoGame.Type("MonoGame.OpenGL.GL");

    private const int ColorDepthStencilBits = 0x4000 | 0x0100 | 0x0400;

    public static void Clear(Color color)
    {
        var rgba = color.ToVector4();
        Call("ClearColor", rgba.X, rgba.Y, rgba.Z, rgba.W);
        Call("Clear", ColorDepthStencilBits);
    }

    /// <summary>
    /// The oldest GL error not yet read; 0 when there is none.
    /// </summary>
    public static int Error() => Convert.ToInt32(Call("GetError"));

    /// <summary>
    /// Returns a new texture name. MonoGame's entry point returns one name only, so count must be 1.
    /// </summary>
    public static int GenerateTextures(int count)
    {
        if (count != 1)
            throw new ArgumentOutOfRangeException(nameof(count), count, "MonoGame's glGenTextures returns one name");
        var args = new object?[] { count, 0 };
        Call("GenTextures", args);
        return (int)args[1]!;
    }

    public static void BindTexture(TextureTarget target, int texture) => Call("BindTexture", target, texture);

    public static void TexParameter(TextureTarget target, TextureParameterName name, int value) =>
        Call("TexParameteri", target, name, value);

    /// <summary>
    /// Fills the mip levels of the texture bound to the target from its level 0.
    /// </summary>
    public static void GenerateMipmap(TextureTarget target) => Call("GenerateMipmap", target);

    /// <summary>
    /// Arguments are converted to the entry point's parameter types, and out values are written
    /// back into <paramref name="args"/>.
    /// </summary>
    private static object? Call(string entryPoint, params object?[] args)
    {
        var function = Fields.Find(GL, entryPoint).GetValue(null)!;
        return Methods.Find(function.GetType(), "Invoke").Invoke(function, args);
    }
}
