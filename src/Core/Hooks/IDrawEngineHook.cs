/*
 * Hook called around the draw phase with the current render span.
 */
using Lycoris.Graphics.Rendering;

namespace Lycoris.Core.Hooks;

internal interface IDrawEngineHook : IEngineHook
{
    void OnDraw(HookStep hookStep, IRenderSpan renderSpan);
}
