/*
 * A read-only, indexed list of components; beyond IReadOnlyList it adds only SortDrawables.
 */
using System.Text.Json.Serialization;

using Microsoft.Xna.Framework;

using Lycoris.Backend;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Discovery;
using Lycoris.Discovery.Context;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Lycoris.Pipeline;
using Lycoris.Discovery.Annotations;
using Lycoris.Logging;
using Lycoris.Backend.Attributes;

namespace Lycoris.Core.Object;

public interface IReadOnlyComponents : IReadOnlyList<Component>
{
    public void SortDrawables();
}
