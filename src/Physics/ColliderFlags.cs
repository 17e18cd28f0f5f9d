/*
 * Collider options; Transformable is the only flag besides None.
 */
namespace Lycoris.Physics;

[Flags]
public enum ColliderFlags
{
    None = 0,
    Transformable = 1
}
