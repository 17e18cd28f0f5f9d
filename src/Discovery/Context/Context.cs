/*
 * Abstract base that gives each instance its own Attributes collection.
 */
using Lycoris.Core;
using Lycoris.Core.Object.Attributes;

namespace Lycoris.Discovery.Context;

abstract class Context
{
    public Attributes Attributes { get; } = new();
}
