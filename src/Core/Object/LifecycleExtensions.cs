/*
 * Predicates and a state mapping over Lifecycle flag values, used by components and objects to
 * report their State.
 */
using System;

namespace Lycoris.Core.Object;

internal static class LifecycleExtensions
{
    public static bool IsInitialized(this Lifecycle lifecycle)
    {
        return lifecycle.HasFlag(Lifecycle.Initialized);
    }

    public static bool IsStarted(this Lifecycle lifecycle)
    {
        return lifecycle.HasFlag(Lifecycle.Started);
    }

    public static bool IsLoaded(this Lifecycle lifecycle)
    {
        return lifecycle.HasFlag(Lifecycle.Loaded);
    }

    public static bool IsActive(this Lifecycle lifecycle)
    {
        return lifecycle.HasFlag(Lifecycle.Active) &&
               !lifecycle.HasFlag(Lifecycle.Disabled);
    }

    public static bool IsDestroyed(this Lifecycle lifecycle)
    {
        return lifecycle.HasFlag(Lifecycle.Destroyed);
    }

    /// <summary>
    /// Anything at or above Destroyed maps to Destroyed, and exactly Uninitialized maps to
    /// Uninitialized. Active without Disabled maps to Active, and anything else to Inactive; for
    /// example, Loaded|Active|Disabled is Inactive.
    /// </summary>
    public static State ToState(this Lifecycle lifecycle)
    {
        return lifecycle >= Lifecycle.Destroyed ? State.Destroyed :
            lifecycle == Lifecycle.Uninitialized ? State.Uninitialized :
            lifecycle.HasFlag(Lifecycle.Active) && !lifecycle.HasFlag(Lifecycle.Disabled)
                ? State.Active
                : State.Inactive;
    }
}
