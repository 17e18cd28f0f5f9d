using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Core;

/// <summary>
/// The default transform: stores its local rotation as Euler angles in degrees.
/// </summary>
public class Transform3 : Transform
{
    private Vector3 rotation;

    public override Vector3 Rotation
    {
        get => rotation;
        set => SetRotation(value);
    }

    /// <summary>
    /// The parent's world rotation plus the local one when the MatchRotation flag is set. Setting it
    /// stores the local rotation that gives this world rotation.
    /// </summary>
    public override Vector3 WorldRotation
    {
        get => FollowsRotation ? Parent!.WorldRotation + rotation : rotation;
        set => SetRotation(FollowsRotation ? value - Parent!.WorldRotation : value);
    }

    private bool FollowsRotation => Parent != null && Flags.HasFlag(TransformFlag.MatchRotation);

    public override void SetRotation(Vector3 newRotation)
    {
        rotation = newRotation;
        OnRotationUpdate();
    }

    public override void SetRotation(Quaternion newRotation) => SetRotation(newRotation.ToEulerAngles());

    /// <summary>
    /// Yaw, pitch and roll, in the order Transform4 and ToEulerAngles use.
    /// </summary>
    protected override Matrix CalculateRotationMatrix()
    {
        var radians = WorldRotation.ToRadians();
        return Matrix.CreateFromYawPitchRoll(radians.Y, radians.X, radians.Z);
    }
}
