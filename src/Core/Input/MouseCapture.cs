/*
 * Stores one mouse state taken when the instance is created and answers button, position and
 * scroll queries from it, so all reads on one instance agree. Delta subtracts another capture's
 * values from this one's, giving movement between two snapshots; the FocusedOnly check still reads
 * Engine.IsFocused at call time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

/// <summary>
/// Stores the current state of the mouse
/// </summary>
public class MouseCapture
{
  private readonly MouseState state = Microsoft.Xna.Framework.Input.Mouse.GetState();

  public bool IsPressed(MouseButton mouseButton, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    return mouseButton switch
    {
      MouseButton.Left => state.LeftButton == ButtonState.Pressed,
      MouseButton.Right => state.RightButton == ButtonState.Pressed,
      MouseButton.Middle => state.MiddleButton == ButtonState.Pressed,
      MouseButton.XButton1 => state.XButton1 == ButtonState.Pressed,
      MouseButton.XButton2 => state.XButton2 == ButtonState.Pressed,
      _ => throw new ArgumentOutOfRangeException(nameof(mouseButton), mouseButton, null)
    };
  }

  public bool IsReleased(MouseButton mouseButton, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    return mouseButton switch
    {
      MouseButton.Left => state.LeftButton == ButtonState.Released,
      MouseButton.Right => state.RightButton == ButtonState.Released,
      MouseButton.Middle => state.MiddleButton == ButtonState.Released,
      MouseButton.XButton1 => state.XButton1 == ButtonState.Released,
      MouseButton.XButton2 => state.XButton2 == ButtonState.Released,
      _ => throw new ArgumentOutOfRangeException(nameof(mouseButton), mouseButton, null)
    };
  }

  /// <summary>
  /// Position stays an integer Point here; Delta converts it to Vector2 only for the subtraction.
  /// </summary>
  public Point Position => state.Position;
  public int Scroll => state.ScrollWheelValue;
  public int HorizontalScroll => state.HorizontalScrollWheelValue;

  /// <summary>
  /// Compute the delta between two captured states
  /// </summary>
  public MouseCaptureDelta Delta(MouseCapture capture)
  {
    // Subtracts the argument from this capture, so call it on the newer capture with the older one
    // as argument: current at (120, 40) with scroll 360 minus previous at (100, 50) with scroll
    // 240 gives (20, -10) and 120.
    return new MouseCaptureDelta(
      Position.ToVector2() - capture.Position.ToVector2(),
      Scroll - capture.Scroll,
      HorizontalScroll - capture.HorizontalScroll
    );
  }
}

/// <summary>
/// Stores the delta between two captured states of the mouse
/// </summary>
public record MouseCaptureDelta(Vector2 Position, int Scroll, int HorizontalScroll);
