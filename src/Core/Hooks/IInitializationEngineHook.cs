/*
 * Hook called around initialization and told whether it is pre or post.
 */
namespace Lycoris.Core.Hooks;

internal interface IInitializationEngineHook : IEngineHook
{
    void OnInitialization(HookStep hookStep);
}
