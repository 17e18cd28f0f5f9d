namespace Lycoris.Backend.Platform.OpenGL.Enumeration;

/// <summary>
/// GL buffer targets; a mesh of vertices alone is drawn directly, one with indices through them.
/// </summary>
public enum BufferType
{
    ArrayBuffer = 0x8892,
    ElementArrayBuffer = 0x8893,
    Vertex = ArrayBuffer,
    Index = ElementArrayBuffer
}
