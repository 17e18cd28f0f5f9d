using Lycoris.Core.Object;
using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

/// <summary>
/// The working <see cref="RigidBody2D"/>. The physics engine steps it each fixed update: gravity
/// adds to Velocity, AngularDamping slows AngularVelocity, and both move the Transform. Only a
/// body with <see cref="ColliderFlags.Transformable"/> (the default) writes its Transform.
/// </summary>
public class RigidBody2DComponent : Component, RigidBody2D
{
    public ColliderFlags ColliderFlags { get; set; } = ColliderFlags.Transformable;

    /// <summary>
    /// Local units per second along X and Y.
    /// </summary>
    public Vector2 Velocity { get; set; }

    /// <summary>
    /// Degrees per second added to the Transform's Rotation X (pitch) and Y (yaw).
    /// </summary>
    public Vector2 AngularVelocity { get; set; }

    /// <summary>
    /// Per second: each step divides AngularVelocity by 1 + AngularDamping * step.
    /// </summary>
    public float AngularDamping { get; set; }

    public float Mass { get; set; } = 1;

    /// <summary>
    /// Moves the body at once by x and y local units.
    /// </summary>
    public void Move(float x, float y)
    {
        if (ColliderFlags.HasFlag(ColliderFlags.Transformable))
            Transform.Position += new Vector3(x, y, 0);
    }

    /// <summary>
    /// An impulse: Velocity changes by force / Mass. The origin is where it acts, relative to
    /// the body's centre; an in-plane push there turns a body only about Z, which AngularVelocity
    /// (X and Y) does not hold, so the origin changes nothing here.
    /// </summary>
    public void ApplyForce(Vector2 force, Vector2 origin = default)
    {
        Velocity += force / Mass;
    }

    /// <summary>
    /// One fixed step of dt seconds under the gravity acceleration.
    /// </summary>
    internal void Step(Vector2 gravity, float dt)
    {
        Velocity += gravity * dt;
        AngularVelocity /= 1 + AngularDamping * dt;

        if (!ColliderFlags.HasFlag(ColliderFlags.Transformable))
            return;
        // Unchanged values are not written, so a resting body raises no Transform.OnChange.
        if (Velocity != Vector2.Zero)
            Transform.Position += new Vector3(Velocity * dt, 0);
        if (AngularVelocity != Vector2.Zero)
            Transform.Rotation += new Vector3(AngularVelocity * dt, 0);
    }
}
