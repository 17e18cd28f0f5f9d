namespace Lycoris.Core.Hooks;

/// <summary>
/// Common base of the engine hook kinds that EngineHooks runs around each engine step.
/// </summary>
internal interface IEngineHook
{
}
