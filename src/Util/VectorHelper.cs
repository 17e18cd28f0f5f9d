/*
 * Reads XNA vectors from the front of float lists, ignoring extra items and throwing on too few.
 * It also spreads the largest-magnitude component of a vector across all three axes, once for XNA
 * vectors and once for System.Numerics vectors.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Lycoris.Util;

public static class VectorHelper
{
    public static Microsoft.Xna.Framework.Vector4 Vector4FromFloats(this List<float> floats)
    {
        return new Microsoft.Xna.Framework.Vector4(floats[0], floats[1], floats[2], floats[3]);
    }

    public static Microsoft.Xna.Framework.Vector3 Vector3FromFloats(this List<float> floats)
    {
        return new Microsoft.Xna.Framework.Vector3(floats[0], floats[1], floats[2]);
    }

    public static Microsoft.Xna.Framework.Vector3 Spread(this Microsoft.Xna.Framework.Vector3 vector)
    {
        var (x, y, z) = vector;

        var largestMagnitude = Math.Abs(x);
        var largest = x;
        var yMagnitude = Math.Abs(vector.Y);
        // Strict comparisons keep the earlier component on ties, and the sign is kept: (1, -3, 2)
        // gives (-3, -3, -3) and (2, -2, 1) gives (2, 2, 2).
        if (yMagnitude > largestMagnitude)
        {
            largestMagnitude = yMagnitude;
            largest = y;
        }

        if (Math.Abs(vector.Z) > largestMagnitude)
        {
            largest = z;
        }

        return new Microsoft.Xna.Framework.Vector3(largest, largest, largest);
    }
    
    /// <summary>
    /// Same selection for System.Numerics.Vector3, which is what the unqualified Vector3 means
    /// under this file's using.
    /// </summary>
    public static Vector3 Spread(this Vector3 vector)
    {
        var (x, y, z) = (vector.X, vector.Y, vector.Z);

        var largestMagnitude = Math.Abs(x);
        var largest = x;
        var yMagnitude = Math.Abs(vector.Y);
        if (yMagnitude > largestMagnitude)
        {
            largestMagnitude = yMagnitude;
            largest = y;
        }

        if (Math.Abs(vector.Z) > largestMagnitude)
        {
            largest = z;
        }

        return new Vector3(largest, largest, largest);
    }
}
