using System.Text.Json.Serialization;

using Microsoft.Xna.Framework;

using Lycoris.Backend;
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Discovery;
using Lycoris.Discovery.Context;
using Lycoris.Discovery.Context.Overlays;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Lycoris.Pipeline;
using Lycoris.Scripting;
using Lycoris.Discovery.Annotations;
using Lycoris.Backend.Editor;
using Lycoris.Logging;
using Lycoris.Backend.Attributes;

namespace Lycoris.Core.Object;

/// <summary>
/// Read-only list of components; SortDrawables reorders the drawable entries.
/// </summary>
public interface IReadOnlyComponents : IReadOnlyList<Component>
{
    public void SortDrawables();
}
