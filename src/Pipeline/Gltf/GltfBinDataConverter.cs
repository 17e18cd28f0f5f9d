/*
 * Turns glTF accessor elements, each given as its own byte slice, into engine arrays of indices,
 * colors and 2-, 3- and 4-component vectors. Every method reads component j of an element at byte
 * offset j times the component size of the data type and converts it through that type's Convert.
 * Each method builds one output value per slice, so the output length always equals the number of
 * slices. The Described variants wrap the Vector3 and Vector2 results for use as mesh buffers.
 */
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace Lycoris.Pipeline.Gltf;

public static class GltfBinDataConverter
{
    /// <summary>
    /// Reads one value from the start of each slice; an empty data array gives an empty index
    /// array.
    /// </summary>
    public static uint[] ToIndices(Memory<byte>[] data, GltfDataType dataType = GltfDataType.UnsignedInt)
    {
        uint[] indices = new uint[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            Memory<byte> bytes = data[i];
            indices[i] = Convert.ToUInt32(dataType.Convert(bytes.Span));
        }
        return indices;
    }
    
    /// <summary>
    /// valueCount is the number of components per element, read in order as red, green, blue and,
    /// when there are more than three, alpha; with three components alpha is set to 1. With Float
    /// (4 bytes each), components sit at offsets 0, 4, 8 and 12.
    /// </summary>
    public static Color[] ToColorArray(Memory<byte>[] data, int valueCount, GltfDataType dataType = GltfDataType.UnsignedInt)
    {
        Color[] colors = new Color[data.Length];
        int size = dataType.Size();
        for (int i = 0; i < data.Length; i++)
        {
            Memory<byte> bytes = data[i];
            float[] values = new float[valueCount];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = Convert.ToSingle(dataType.Convert(bytes.Span, j * size));
            }
            colors[i] = new Color(values[0], values[1], values[2], valueCount <= 3 ? 1 : values[3]);
        }
        return colors;
    }
    
    /// <summary>
    /// Always reads four components per slice, for Float at byte offsets 0, 4, 8 and 12.
    /// </summary>
    public static Vector4[] ToVec4Array(Memory<byte>[] data, GltfDataType dataType = GltfDataType.Float)
    {
        Vector4[] vectors = new Vector4[data.Length];
        int size = dataType.Size();
        for (int i = 0; i < data.Length; i++)
        {
            Memory<byte> bytes = data[i];
            float[] values = new float[4];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = Convert.ToSingle(dataType.Convert(bytes.Span, j * size));
            }
            vectors[i] = new Vector4(values[0], values[1], values[2], values[3]);
        }
        return vectors;
    }
    
    public static Vector3[] ToVec3Array(Memory<byte>[] data, GltfDataType dataType = GltfDataType.Float)
    {
        Vector3[] vectors = new Vector3[data.Length];
        int size = dataType.Size();
        for (int i = 0; i < data.Length; i++)
        {
            Memory<byte> bytes = data[i];
            float[] values = new float[3];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = Convert.ToSingle(dataType.Convert(bytes.Span, j * size));
            }
            vectors[i] = new Vector3(values[0], values[1], values[2]);
        }
        return vectors;
    }
    
    public static Vector2[] ToVec2Array(Memory<byte>[] data, GltfDataType dataType = GltfDataType.Float)
    {
        Vector2[] vectors = new Vector2[data.Length];
        int size = dataType.Size();
        for (int i = 0; i < data.Length; i++)
        {
            Memory<byte> bytes = data[i];
            float[] values = new float[2];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = Convert.ToSingle(dataType.Convert(bytes.Span, j * size));
            }
            vectors[i] = new Vector2(values[0], values[1]);
        }
        return vectors;
    }

    /// <summary>
    /// Builds the plain Vector3 array first, then wraps it.
    /// </summary>
    public static DescribedVec3Array ToDescribedVec3Array(Memory<byte>[] data, GltfDataType dataType = GltfDataType.Float) =>
        new DescribedVec3Array(ToVec3Array(data, dataType));
    
    public static DescribedVec2Array ToDescribedVec2Array(Memory<byte>[] data, GltfDataType dataType = GltfDataType.Float) =>
        new DescribedVec2Array(ToVec2Array(data, dataType));
}
