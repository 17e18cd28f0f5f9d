using Lycoris.Core.Object;
using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

/// <summary>
/// The working <see cref="BoxCollider"/>: a box of Size world units, centred on the object and
/// turned, scaled and moved with its Transform.
/// </summary>
public class BoxColliderComponent : Component, BoxCollider
{
    public ColliderFlags ColliderFlags { get; set; }

    public Vector3 Size { get; set; } = Vector3.One;
}
