using System.Runtime.Intrinsics;

namespace Lycoris.Pipeline.Gtlf;

public static class GtlfDataTypeExtensions
{
    /// <summary>
    /// Byte size of one component; other enum values throw.
    /// </summary>
    public static int Size(this GtlfDataType dataType)
    {
        return dataType switch
        {
            GtlfDataType.Byte => sizeof(sbyte),
            GtlfDataType.UnsignedByte => sizeof(byte),
            GtlfDataType.Short => sizeof(short),
            GtlfDataType.UnsignedShort => sizeof(ushort),
            GtlfDataType.UnsignedInt => sizeof(uint),
            GtlfDataType.Float => sizeof(float),
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }

    /// <summary>
    /// Reads one component at offset using the machine's byte order via BitConverter; the result is
    /// boxed, so callers convert it with Convert.
    /// </summary>
    public static object Convert(this GtlfDataType dataType, Span<byte> data, int offset = 0)
    {
        return dataType switch
        {
            GtlfDataType.Byte => (sbyte) data[offset],
            GtlfDataType.UnsignedByte => (byte) data[offset],
            GtlfDataType.Short => BitConverter.ToInt16(data[offset..]),
            GtlfDataType.UnsignedShort => BitConverter.ToUInt16(data[offset..]),
            GtlfDataType.UnsignedInt => BitConverter.ToUInt32(data[offset..]),
            GtlfDataType.Float => BitConverter.ToSingle(data[offset..]),
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }
}
