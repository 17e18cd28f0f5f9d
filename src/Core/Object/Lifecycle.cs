/*
 * Lifecycle bits. Started also sets the Initialized bit, so HasFlag(Initialized) holds once an
 * object is started.
 */
namespace Lycoris.Core.Object;

[Flags]
internal enum Lifecycle
{
    Uninitialized = 0,
    Loaded = 1 << 0,
    Active = 1 << 1,
    Disabled = 1 << 2,
    Awake = 1 << 3,

    Initialized = 1 << 4,
    Started = 1 << 5 | Initialized,

    Destroyed = 1 << 16,
}
