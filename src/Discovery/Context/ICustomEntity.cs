/*
 * Exposes a game object together with an untyped base object.
 */
using Lycoris.Core.Object;

namespace Lycoris.Discovery.Context;

public interface ICustomEntity
{
    GameObject GameObject { get; }
    object Base { get; }
}
