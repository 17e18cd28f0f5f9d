using System.Text.Json.Serialization;

using Lycoris.Core;
using Lycoris.Core.Hooks;
using Lycoris.Core.Object;
using Lycoris.Discovery;
using Lycoris.Discovery.Annotations;

namespace Lycoris.Physics;

/// <summary>
/// Base collider; ColliderFlags controls whether Transform may be changed.
/// </summary>
public interface Collider : IMixinComponent
{
    public ColliderFlags ColliderFlags { get; set; }

    /// <summary>
    /// Be careful with this as it could break other transformable components
    /// unless <see cref="ColliderFlags.Transformable"/> is set.
    /// </summary>
    public Transform Transform { get; }
}
