/*
 * Axis-aligned rectangle spanning from the local origin to (Width, Height) as two triangles.
 * Changing either size rebuilds the vertices, which flow through Shape2D into its renderer.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Geometry;

public class Rectangle : Shape2D
{
    private float width;
    private float height;

    public override void Initialize()
    {
        RecalculateVertices();
        base.Initialize();
    }

    public float Width
    {
        get => width;
        set => SetWidth(value);
    }
    
    public float Height
    {
        get => height;
        set => SetHeight(value);
    }

    public void SetWidth(float newWidth)
    {
        width = newWidth;
        RecalculateVertices();
    }
    
    public void SetHeight(float newHeight)
    {
        height = newHeight;
        RecalculateVertices();
    }

    private void RecalculateVertices()
    {
        // Both triangles share the diagonal from (width, 0) to (0, height); when both sizes are 0
        // they collapse to a point.
        Vertices =
        [
            new Vector2(0, 0),
            new Vector2(width, 0),
            new Vector2(0, height),
            
            new Vector2(width, height),
            new Vector2(0, height),
            new Vector2(width, 0)
        ];
    }
}
