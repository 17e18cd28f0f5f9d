/*
 * Registers the four hook kinds; the HookStep picks the pre list, the post list or both.
 */
namespace Lycoris.Core.Hooks;

internal interface IEngineHooks
{
    void AddHook(IInitializationEngineHook hook, HookStep step);
    void AddHook(IUpdateEngineHook hook, HookStep step);
    void AddHook(IFixedUpdateEngineHook hook, HookStep step);
    void AddHook(IDrawEngineHook hook, HookStep step);
}
