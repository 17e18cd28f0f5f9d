/*
 * Adapts one mouse button to IInput by forwarding to Mouse with default flags; the static
 * properties build a new instance on each access, and since equality is not overridden, two such
 * instances are not equal.
 */
namespace Lycoris.Core.Input;

/// <summary>
/// Represents a mouse button input
/// </summary>
public class MouseInput : IInput
{
  private readonly MouseButton button;

  private MouseInput(MouseButton button)
  {
    this.button = button;
  }

  public bool IsPressed => Mouse.IsPressed(button);
  public bool IsReleased => Mouse.IsReleased(button);


  public static MouseInput LeftButton => new(MouseButton.Left);
  public static MouseInput RightButton => new(MouseButton.Right);
  public static MouseInput MiddleButton => new(MouseButton.Middle);
  public static MouseInput XButton1 => new(MouseButton.XButton1);
  public static MouseInput XButton2 => new(MouseButton.XButton2);
}
