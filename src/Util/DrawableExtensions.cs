/*
 * Draws a list in order. It sets culling once and reconfigures the device only when a drawable's
 * DrawType differs from the previous one, so grouping by type saves setup calls.
 */
using System.Collections.Generic;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Util;

public static class DrawableExtensions
{
    public static void Draw(this IReadOnlyList<IDrawable> drawables, IRenderSpan renderSpan)
    {
        renderSpan.Device.RasterizerState = RasterizerState.CullClockwise;
        var lastDrawType = DrawType.Default;
        foreach (var drawable in drawables)
        {
            if (drawable.DrawType != lastDrawType)
            {
                lastDrawType = drawable.DrawType;
                drawable.DrawType.SetupDevice(renderSpan.Device);
            }

            drawable.Draw(renderSpan);
        }
    }
}
