/*
 * Wraps a Vector2 array with an optional buffer type; the read-only indexer reads the array
 * directly.
 */
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Rendering;

public class DescribedVec2Array(Vector2[] vectors, BufferType? bufferType = null)
{
    public Vector2[] Vectors = vectors;
    public BufferType? BufferType = bufferType;

    public Vector2 this[int index] => Vectors[index];
}
