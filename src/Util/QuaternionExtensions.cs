using System;
using Microsoft.Xna.Framework;

namespace Lycoris.Util;

public static class QuaternionExtensions
{
    /// <summary>
    /// Returns a copy with any given component replaced; null arguments keep the original.
    /// </summary>
    public static Quaternion Copy(this Quaternion quaternion,
        float? x = null, float? y = null, float? z = null, float? w = null)
    {
        return new Quaternion(
            x ?? quaternion.X, y ?? quaternion.Y, z ?? quaternion.Z, w ?? quaternion.W
        );
    }
        
    public static Vector3 ToEulerAngles(this Quaternion quaternion)
    {
        // Normalizes the local copy, as the parameter is passed by value, so the caller's
        // quaternion is unchanged.
        quaternion.Normalize();

        var (x, y, z, w) = quaternion;

        float rotationY = (float)Math.Atan2(2.0f * (w * y + x * z), 1.0f - 2.0f * (y * y + x * x));
        // Clamped, as rounding near gimbal lock can push Asin's argument out of [-1, 1].
        float rotationX = (float)Math.Asin(Math.Clamp(2.0f * (w * x - y * z), -1.0f, 1.0f));
        float rotationZ = (float)Math.Atan2(2.0f * (w * z + x * y), 1.0f - 2.0f * (z * z + x * x));

        // Results are in degrees: X pitch, Y yaw and Z roll, as CreateFromYawPitchRoll takes them.
        return new Vector3(
            MathHelper.ToDegrees(rotationX),
            MathHelper.ToDegrees(rotationY),
            MathHelper.ToDegrees(rotationZ)
        );
    }

    public static Vector3 ToRadians(this Vector3 degrees)
    {
        return new Vector3(
            MathHelper.ToRadians(degrees.X),
            MathHelper.ToRadians(degrees.Y),
            MathHelper.ToRadians(degrees.Z)
        );
    }
}
