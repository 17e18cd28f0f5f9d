/*
 * Hook called around the fixed update phase with its frame time.
 */
namespace Lycoris.Core.Hooks;

internal interface IFixedUpdateEngineHook : IEngineHook
{
    void OnFixedUpdate(HookStep hookStep, DeltaTime deltaTime);
}
