/*
 * Describes a rectangular region of a texture in pixels, with an on/off switch, a stretching
 * option and an optional name. The Rectangle constructor enables the mask, while the default one
 * leaves it off.
 */
using Lycoris.Core;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Rendering;

public class TextureMask(float x = 0, float y = 0, float width = 0, float height = 0, bool enabled = false, bool allowStretching = false, string? name = null)
{
    public TextureMask(Rectangle rectangle) : this(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, true) {}

    public float X { get; init; } = x;
    public float Y { get; init; } = y;
    public float Width { get; init; } = width;
    public float Height { get; init; } = height;
    public bool Enabled { get; set; } = enabled;
    public bool AllowStretching { get; init; } = allowStretching;
    public string? Name { get; init; } = name;

    /// <summary>
    /// Casting to int truncates toward zero, so a width of 10.7 becomes 10; ToRectangle does the
    /// same.
    /// </summary>
    public Size Size => new((int) Width, (int) Height);

    public Rectangle ToRectangle()
        => new((int) X, (int) Y, (int) Width, (int) Height);
    
    public void Deconstruct(
        out float x, out float y, out float width, out float height,
        out bool enabled, out bool allowStretching, out string? name
    ) => (x, y, width, height, enabled, allowStretching, name) 
        = (X, Y, Width, Height, Enabled, AllowStretching, Name);
}
