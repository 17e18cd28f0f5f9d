/*
 * Collider interface that adds a 3D box size; it is marked as needing a mixin and is shown in the
 * UI as BoxCollider.
 */
using System.Text.Json.Serialization;

using Lycoris.Backend.Attributes;
using Lycoris.Core;
using Lycoris.Core.Hooks;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;

using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

[NeedsMixin]
[ShowInUI("BoxCollider")]
public interface BoxCollider : Collider
{
    public Vector3 Size { get; set; }
}
