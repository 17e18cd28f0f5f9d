/*
 * Lifts a Vector2 to a Vector3 with z defaulting to 0, copies a Vector3 replacing only the given
 * components, and uses a Vector4's components directly as a quaternion's X, Y, Z and W.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Util;

public static class VertexExtensions
{
    public static Vector3 ToVector3(this Vector2 vector2, float z = 0)
    {
        return new Vector3(vector2.X, vector2.Y, z);
    }

    public static Vector3 Copy(this Vector3 vector3, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3(
            x ?? vector3.X, y ?? vector3.Y, z ?? vector3.Z
        );
    }
    
    public static Quaternion ToQuaternion(this Vector4 vector4)
    {
        return new Quaternion(vector4);
    }
}
