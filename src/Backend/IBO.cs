using System.Runtime.InteropServices;
using Lycoris.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend;

/// <summary>
/// An index buffer on the engine's device. A copy of the indices is kept, so they can be read back
/// even from a write-only buffer.
/// </summary>
public class IBO
{
    private readonly byte[] indices;

    internal IndexBuffer Buffer { get; }

    private IBO(IndexBuffer buffer, byte[] indices)
    {
        Buffer = buffer;
        this.indices = indices;
    }

    /// <summary>
    /// Uploads <paramref name="count"/> indices from <paramref name="offset"/>, by default all of
    /// them; T must match the element size (int or uint for 32 bits).
    /// </summary>
    public static IBO Create<T>(IndexElementSize size, T[] data, int offset = 0, int? count = null,
        BufferUsage usage = BufferUsage.None) where T : struct
    {
        var length = count ?? data.Length - offset;
        var buffer = new IndexBuffer(Engine.Graphics.Device, size, length, usage);
        buffer.SetData(data, offset, length);
        return new IBO(buffer, MemoryMarshal.AsBytes(data.AsSpan(offset, length)).ToArray());
    }

    public T[] GetData<T>() where T : struct => MemoryMarshal.Cast<byte, T>(indices).ToArray();
}
