/*
 * GameObject that draws a polygon through an auto-attached Geometry2DRenderer, forwarding Color
 * and the protected Vertices so subclasses such as Rectangle can set its geometry.
 */
using Lycoris.Discovery.Annotations;
using Lycoris.Core.Object;
using Microsoft.Xna.Framework;
using Lycoris.Core;

namespace Lycoris.Graphics.Geometry;

public class Shape2D : GameObject
{
    [AutoAttached]
    private readonly Geometry2DRenderer renderer = null!;
    
    public Color Color
    {
        get => renderer.Color;
        set => renderer.Color = value;
    }

    protected Vector2[] Vertices
    {
        get => renderer.Vertices;
        set => renderer.Vertices = value;
    }
}
