using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

/// <summary>
/// Settings of <see cref="SimplePhysicsEngine"/>: gravity pulls down the Y axis; Debug draws the
/// colliders.
/// </summary>
public class SimplePhysicsSettings : PhysicsSettings
{
    public Vector3 Gravity { get; set; } = new(0, -9.81f, 0);
    public bool Debug { get; set; }
}
