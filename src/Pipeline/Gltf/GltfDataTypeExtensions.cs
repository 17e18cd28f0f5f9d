/*
 * Maps each glTF component type to its byte size and reads one value of that type from a byte
 * span, boxed as object. Any other type throws ArgumentOutOfRangeException.
 */
using System.Runtime.Intrinsics;

namespace Lycoris.Pipeline.Gltf;

public static class GltfDataTypeExtensions
{
    /// <summary>
    /// The byte width of one component; for example, UnsignedShort gives 2, so component 3 of a
    /// packed array starts at byte 6.
    /// </summary>
    public static int Size(this GltfDataType dataType)
    {
        return dataType switch
        {
            GltfDataType.Byte => sizeof(sbyte),
            GltfDataType.UnsignedByte => sizeof(byte),
            GltfDataType.Short => sizeof(short),
            GltfDataType.UnsignedShort => sizeof(ushort),
            GltfDataType.UnsignedInt => sizeof(uint),
            GltfDataType.Float => sizeof(float),
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }

    /// <summary>
    /// Reads starting at data[offset], so offset plus Size must fit in the span. The result is
    /// boxed, and callers must unbox it to the exact type, such as float for Float.
    /// </summary>
    public static object Convert(this GltfDataType dataType, Span<byte> data, int offset = 0)
    {
        return dataType switch
        {
            GltfDataType.Byte => (sbyte) data[offset],
            GltfDataType.UnsignedByte => (byte) data[offset],
            GltfDataType.Short => BitConverter.ToInt16(data[offset..]),
            GltfDataType.UnsignedShort => BitConverter.ToUInt16(data[offset..]),
            GltfDataType.UnsignedInt => BitConverter.ToUInt32(data[offset..]),
            GltfDataType.Float => BitConverter.ToSingle(data[offset..]),
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }
}
