/*
 * glTF accessor component types, valued by their standard componentType codes.
 */
namespace Lycoris.Pipeline.Gltf;

public enum GltfDataType
{
    Byte = 0x1400,
    UnsignedByte = 0x1401,
    Short = 0x1402,
    UnsignedShort = 0x1403,
    UnsignedInt = 0x1405,
    Float = 0x1406
}
