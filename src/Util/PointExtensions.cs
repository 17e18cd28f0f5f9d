using System.Numerics;
using Microsoft.Xna.Framework;

namespace Lycoris.Util;

public static class PointExtensions
{
    // Converts XNA points to a Vector 2
    public static System.Numerics.Vector2 ToNumericsVector(this Point point)
        => new(point.X, point.Y);
}
