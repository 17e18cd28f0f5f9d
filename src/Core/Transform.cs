using System;

using Lycoris.Backend.Attributes;

using Microsoft.Xna.Framework;

using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Backend.SpecialContainers;
using Lycoris.Backend.JsonConverters;
using Lycoris.Discovery.Annotations;
using Lycoris.Discovery;
using Lycoris.Discovery.Context;
using Lycoris.Discovery.Context.Overlays;
using Lycoris.Backend;
using Lycoris.Backend.Editor;

namespace Lycoris.Core;

/// <summary>
/// Something loaded from a path.
/// </summary>
public interface IResource
{
    public string Path { get; }
}

/// <summary>
/// Bit flags; All combines position, rotation and scale matching.
/// </summary>
[Flags]
public enum TransformFlag
{
    None = 0,
    MatchPosition = 1,
    MatchRotation = 2,
    MatchScale = 4,
    All = MatchPosition | MatchRotation | MatchScale
}
