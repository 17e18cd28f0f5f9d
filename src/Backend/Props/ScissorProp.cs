using Microsoft.Xna.Framework;

namespace Lycoris.Backend.Props;

/// <summary>
/// Limits drawing to a rectangle of the screen; null draws everywhere.
/// </summary>
public class ScissorProp(Rectangle? rectangle) : GLProp
{
    /// <summary>
    /// No scissor test; a new instance on every read.
    /// </summary>
    public static ScissorProp Default => new(null);

    public Rectangle? Rectangle { get; } = rectangle;

    internal override void Apply(ref DeviceState state) => state.Scissor = Rectangle;
}
