/*
 * A view tied to one frame's delta time; asking it for a span returns itself.
 */
using Lycoris.Core;

namespace Lycoris.Graphics.Rendering;

public interface IRenderSpan : IView
{
    DeltaTime DeltaTime { get; }

    IRenderSpan IView.CreateSpan(DeltaTime deltaTime) => this;
}
