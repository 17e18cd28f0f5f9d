/*
 * Four plain, non-flag states, from Uninitialized to Destroyed.
 */
using Lycoris.Discovery.Context;
using Lycoris.Discovery.Annotations;
using Lycoris.Discovery;

namespace Lycoris.Core.Object;

public enum State
{
    Uninitialized,
    Active,
    Inactive,
    Destroyed
}
