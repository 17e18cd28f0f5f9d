/*
 * Physics settings: a gravity vector and a debug switch.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

public interface PhysicsSettings
{
    public Vector3 Gravity { get; set; }
    public bool Debug { get; set; }
}
