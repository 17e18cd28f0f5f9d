/*
 * Wraps a Vector3 array with an optional buffer type; the read-only indexer reads the array
 * directly.
 */
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Rendering;

public class DescribedVec3Array(Vector3[] vectors, BufferType? bufferType = null)
{
    public Vector3[] Vectors = vectors;
    public BufferType? BufferType = bufferType;

    public Vector3 this[int index] => Vectors[index];
}
