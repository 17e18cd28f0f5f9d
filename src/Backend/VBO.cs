using Lycoris.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend;

/// <summary>
/// A vertex buffer on the engine's device, laid out by its vertex declaration.
/// </summary>
public class VBO
{
    internal VertexBuffer Buffer { get; }

    public VBO(VertexDeclaration declaration, int vertexCount)
    {
        Buffer = new DynamicVertexBuffer(Engine.Graphics.Device, declaration, vertexCount, BufferUsage.WriteOnly);
    }

    public static VBO Create<T>(VertexDeclaration declaration, T[] data) where T : struct
    {
        var buffer = new VBO(declaration, data.Length);
        buffer.SetData(data);
        return buffer;
    }

    /// <summary>
    /// Each element must be at least as large as one vertex of the declaration.
    /// </summary>
    public void SetData<T>(T[] data) where T : struct => Buffer.SetData(data);
}
