namespace Lycoris.Graphics.Rendering;

/// <summary>
/// Topology types supported by the graphics hardware.
/// </summary>
public enum TopologyType
{
    /// <summary>
    /// Primitive topologies a draw call can use.
    /// </summary>
    Points,
    LineList,
    LineLoop,
    LineStrip,
    TriangleList,
    TriangleStrip,
    TriangleFan
}
