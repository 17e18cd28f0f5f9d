/*
 * Flags marking pre-phase or post-phase hooks; both may be combined when registering.
 */
namespace Lycoris.Core.Hooks;

[Flags]
public enum HookStep
{
    PreProcess = 1 << 0,
    PostProcess = 1 << 1
}
