using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Rendering;

public static class TopologyTypeExtensions
{
    /// <summary>
    /// Convert topology type to PrimitiveType.
    /// Note that does not work with line loops / trianglefans
    /// since those primitive types do not exist.
    /// </summary>
    public static PrimitiveType ToPrimitiveType(this TopologyType type)
    {
        // LineLoop and TriangleFan have no matching PrimitiveType, so they throw here, and
        // SetTopology throws with them.
        return type switch
        {
            TopologyType.Points => PrimitiveType.PointList,
            TopologyType.LineList => PrimitiveType.LineList,
            TopologyType.LineLoop
                => throw new NotImplementedException("LineLoop is not implemented"),
            TopologyType.LineStrip => PrimitiveType.LineStrip,
            TopologyType.TriangleList => PrimitiveType.TriangleList,
            TopologyType.TriangleStrip => PrimitiveType.TriangleStrip,
            TopologyType.TriangleFan
                => throw new NotImplementedException("TriangleFan is not implemented"),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Calculates the number of primitives for a given topology type and vertex count.
    /// Note that a few topologies make assumptions.
    /// </summary>
    public static int CalculatePrimitiveCount(this TopologyType type, int vertexCount)
    {
        // Worked counts: 7 vertices give 3 lines as LineList (the odd vertex is dropped), 6 as
        // LineStrip, 2 triangles as TriangleList and 5 as TriangleStrip or TriangleFan. Fewer
        // vertices than a strip needs give zero or a negative count.
        return type switch
        {
            TopologyType.Points => vertexCount,
            TopologyType.LineList => vertexCount / 2,
            TopologyType.LineLoop => vertexCount,
            TopologyType.LineStrip => vertexCount - 1,
            TopologyType.TriangleList => vertexCount / 3,
            TopologyType.TriangleStrip => vertexCount - 2,
            TopologyType.TriangleFan => vertexCount - 2,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
