/*
 * Registry of engine hooks, kept as one pre list and one post list per phase: initialization,
 * update, fixed update and draw. AddHook files a hook by its HookStep flags. The internal Invoke
 * methods call every hook in the chosen list in registration order and pass on the step and the
 * frame data.
 */
using Lycoris.Graphics.Rendering;

namespace Lycoris.Core.Hooks;

internal class EngineHooks : IEngineHooks
{
    private readonly List<IInitializationEngineHook> preInitHooks = new List<IInitializationEngineHook>();
    private readonly List<IInitializationEngineHook> postInitHooks = new List<IInitializationEngineHook>();
    private readonly List<IUpdateEngineHook> preUpdateHooks = new List<IUpdateEngineHook>();
    private readonly List<IUpdateEngineHook> postUpdateHooks = new List<IUpdateEngineHook>();
    private readonly List<IFixedUpdateEngineHook> preFixedUpdateHooks = new List<IFixedUpdateEngineHook>();
    private readonly List<IFixedUpdateEngineHook> postFixedUpdateHooks = new List<IFixedUpdateEngineHook>();
    private readonly List<IDrawEngineHook> preDrawHooks = new List<IDrawEngineHook>();
    private readonly List<IDrawEngineHook> postDrawHooks = new List<IDrawEngineHook>();

    /// <summary>
    /// A step with both flags puts the hook in both lists. Each list skips a hook that Contains
    /// already finds there, so registering the same hook twice adds nothing.
    /// </summary>
    public void AddHook(IInitializationEngineHook hook, HookStep step)
    {
        if (step.HasFlag(HookStep.PreProcess) && !preInitHooks.Contains(hook))
        {
            preInitHooks.Add(hook);
        }

        if (step.HasFlag(HookStep.PostProcess) && !postInitHooks.Contains(hook))
        {
            postInitHooks.Add(hook);
        }
    }

    public void AddHook(IUpdateEngineHook hook, HookStep step)
    {
        if (step.HasFlag(HookStep.PreProcess) && !preUpdateHooks.Contains(hook))
        {
            preUpdateHooks.Add(hook);
        }

        if (step.HasFlag(HookStep.PostProcess) && !postUpdateHooks.Contains(hook))
        {
            postUpdateHooks.Add(hook);
        }
    }

    public void AddHook(IFixedUpdateEngineHook hook, HookStep step)
    {
        if (step.HasFlag(HookStep.PreProcess) && !preFixedUpdateHooks.Contains(hook))
        {
            preFixedUpdateHooks.Add(hook);
        }

        if (step.HasFlag(HookStep.PostProcess) && !postFixedUpdateHooks.Contains(hook))
        {
            postFixedUpdateHooks.Add(hook);
        }
    }

    public void AddHook(IDrawEngineHook hook, HookStep step)
    {
        if (step.HasFlag(HookStep.PreProcess) && !preDrawHooks.Contains(hook))
        {
            preDrawHooks.Add(hook);
        }

        if (step.HasFlag(HookStep.PostProcess) && !postDrawHooks.Contains(hook))
        {
            postDrawHooks.Add(hook);
        }
    }

    /// <summary>
    /// Any value other than exactly PreProcess selects the post list, so PreProcess | PostProcess
    /// returns the post hooks.
    /// </summary>
    internal List<IInitializationEngineHook> InitHooks(HookStep hookStep) => hookStep == HookStep.PreProcess ? preInitHooks : postInitHooks;
    internal List<IUpdateEngineHook> UpdateHooks(HookStep hookStep) => hookStep == HookStep.PreProcess ? preUpdateHooks : postUpdateHooks;
    internal List<IFixedUpdateEngineHook> FixedUpdateHooks(HookStep hookStep) => hookStep == HookStep.PreProcess ? preFixedUpdateHooks : postFixedUpdateHooks;
    internal List<IDrawEngineHook> DrawHooks(HookStep hookStep) => hookStep == HookStep.PreProcess ? preDrawHooks : postDrawHooks;

    /// <summary>
    /// List.ForEach throws if its list changes during the loop, so a hook must not register a
    /// different hook into the list being invoked.
    /// </summary>
    internal void InvokeInitHooks(HookStep hookStep) => InitHooks(hookStep).ForEach(h => h.OnInitialization(hookStep));
    /// <summary>
    /// Every hook in the list receives the same DeltaTime value.
    /// </summary>
    internal void InvokeUpdateHooks(HookStep hookStep, DeltaTime deltaTime) => UpdateHooks(hookStep).ForEach(h => h.OnUpdate(hookStep, deltaTime));
    internal void InvokeFixedUpdateHooks(HookStep hookStep, DeltaTime deltaTime) => FixedUpdateHooks(hookStep).ForEach(h => h.OnFixedUpdate(hookStep, deltaTime));
    internal void InvokeDrawHooks(HookStep hookStep, IRenderSpan renderSpan) => DrawHooks(hookStep).ForEach(h => h.OnDraw(hookStep, renderSpan));
}
