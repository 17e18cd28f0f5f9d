using System;
using Lycoris.Core.Exception;
using Lycoris.Core.Hooks;
using Lycoris.Discovery.Annotations;
using Lycoris.Pipeline.Serialization;
using Lycoris.Pipeline.Template;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Core;

/// <summary>
/// Transform that stores its local rotation as a quaternion. The Euler-angle properties are
/// converted from it on every read and write.
/// </summary>
[ExcludeInUI]
public class Transform4 : Transform
{
    private Quaternion rotation = Quaternion.Identity;

    /// <summary>
    /// Return the global rotation of the game object.
    /// If the game object has a parent, the rotation is relative to the parent rotation.
    /// </summary>
    public override Vector3 WorldRotation
    {
        get => WQRotation.ToEulerAngles();
        set => SetRotation(value);
    }

    /// <summary>
    /// Return the global rotation of the game object in Quaternions.
    /// If the game object has a parent, the rotation is relative to the parent rotation.
    /// </summary>
    public Quaternion WQRotation
    {
        // A parent only affects the result when the MatchRotation flag is set. Concatenate applies
        // the local rotation first and then the parent's rotation.
        get => Parent != null && Flags.HasFlag(TransformFlag.MatchRotation) ? Quaternion.Concatenate(QRotation, ParentQuaternion) : QRotation;
        set => SetRotation(value);
    }

    /// <summary>
    /// Gets or sets the rotation of the object relative to its parent in degrees.
    /// </summary>
    /// <remarks>
    /// The rotation is represented as a vector with the following dimensions:
    /// - X: Pitch in degrees. A positive value makes the object rotate "downwards".
    /// - Y: Yaw in degrees. A positive value makes the object rotate left.
    /// - Z: Roll in degrees. A positive value makes the object rotate clockwise.
    /// </remarks>
    public override Vector3 Rotation
    {
        get => QRotation.ToEulerAngles();
        set => SetRotation(value);
    }

    /// <summary>
    /// Return the rotation of the game object in Quaternions.
    /// </summary>
    public Quaternion QRotation
    {
        get => rotation;
        set => SetRotation(value);
    }

    /// <summary>
    /// Only read when Parent is set. A quaternion parent contributes its full world rotation, while
    /// any other parent contributes only its local Euler Rotation, with Y as yaw, X as pitch and Z
    /// as roll.
    /// </summary>
    private Quaternion ParentQuaternion => Parent is Transform4 parent ? parent.WQRotation : Quaternion.CreateFromYawPitchRoll(
        MathHelper.ToRadians(Parent.Rotation.Y),
        MathHelper.ToRadians(Parent.Rotation.X),
        MathHelper.ToRadians(Parent.Rotation.Z)
    );

    public void SetRotationW(
        float w
    ) {
        // Only W changes. The assignment goes through SetRotation, so the rotation update hook
        // still fires.
        QRotation = QRotation.Copy(w: w);
    }

    public override void SetRotation(Vector3 newRotation)
    {
        // Degrees map Y to yaw, X to pitch and Z to roll, matching the Rotation remarks.
        SetRotation(Quaternion.CreateFromYawPitchRoll(
            MathHelper.ToRadians(newRotation.Y),
            MathHelper.ToRadians(newRotation.X),
            MathHelper.ToRadians(newRotation.Z)
        ));
    }

    public override void SetRotation(Quaternion newRotation)
    {
        // Every rotation setter ends here, so OnRotationUpdate runs once per change.
        rotation = newRotation;
        OnRotationUpdate();
    }

    protected override Matrix CalculateRotationMatrix()
    {
        return Matrix.CreateFromQuaternion(WQRotation);
    }
}
