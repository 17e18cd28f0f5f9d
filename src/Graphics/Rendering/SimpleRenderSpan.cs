/*
 * A render span whose view and projection are both identity and whose delta time wraps a new
 * GameTime; only the modification flags can change.
 */
using Lycoris.Core;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Rendering;

public class SimpleRenderSpan : IRenderSpan
{
    public Matrix ProjectionMatrix { get; } = Matrix.Identity;
    public Matrix ViewMatrix { get; } = Matrix.Identity;

    public DeltaTime DeltaTime { get; } = new(new GameTime());

    public IView.ModificationFlag Modified { get; set; }
}
