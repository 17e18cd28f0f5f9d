using Lycoris.Core;
using Lycoris.Core.Object;

namespace Lycoris.Physics;

/// <summary>
/// The working <see cref="BoxCollider2D"/>: a flat rectangle in the object's local XY plane,
/// centred on the object. One sprite pixel is one local unit, as TextureRenderer draws it (before
/// TextureScaling), so a sprite's Size fits its quad.
/// </summary>
public class BoxCollider2DComponent : Component, BoxCollider2D
{
    public ColliderFlags ColliderFlags { get; set; }

    public Size Size { get; set; } = new(1, 1);
}
