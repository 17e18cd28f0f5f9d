/*
 * Hook called around each update phase with its frame time.
 */
namespace Lycoris.Core.Hooks;

internal interface IUpdateEngineHook : IEngineHook
{
    void OnUpdate(HookStep hookStep, DeltaTime deltaTime);
}
