/*
 * Polls the MonoGame mouse directly. IsPressed and IsReleased read one button from a fresh state,
 * Captured gives a callback one MouseCapture snapshot, and the position and scroll properties each
 * take their own reading. Because every member calls GetState separately, values read one after
 * another may come from different moments; a MouseCapture keeps them consistent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

/// <summary>
/// Interact with the mouse input
/// </summary>
public static class Mouse
{
  public static bool IsPressed(MouseButton mouseButton, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    var state = Microsoft.Xna.Framework.Input.Mouse.GetState();
    // Maps each MouseButton to its field in the state; any value outside the five named buttons,
    // such as an integer cast to the enum, throws ArgumentOutOfRangeException.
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

  public static bool IsReleased(MouseButton mouseButton, InputFlags inputFlags = InputFlags.Default)
  {
    // With FocusedOnly and an unfocused window this returns false, the same as IsPressed, so
    // neither query reports true while focus is lost.
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    var state = Microsoft.Xna.Framework.Input.Mouse.GetState();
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
  /// Capture the current state of the mouse within the given context.
  /// </summary>
  public static void Captured(Action<MouseCapture> block)
  {
    Captured(InputFlags.Default, block);
  }

  /// <summary>
  /// Capture the current state of the mouse within the given context.
  /// </summary>
  public static void Captured(InputFlags inputFlags, Action<MouseCapture> block)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return;
    }
    
    // Capture builds a new snapshot on each access, so the callback receives one fresh state taken
    // after the focus check.
    block(Capture);
  }
  
  /// <summary>
  /// Gets the current capture of the mouse globally.
  /// </summary>
  public static MouseCapture Capture => new();
  
  public static Vector2 Position => Microsoft.Xna.Framework.Input.Mouse.GetState().Position.ToVector2();

  /// <summary>
  /// Wheel values are cumulative totals; subtract two readings, or use MouseCapture.Delta, to get
  /// movement.
  /// </summary>
  public static int Scroll => Microsoft.Xna.Framework.Input.Mouse.GetState().ScrollWheelValue;
  public static int HorizontalScroll => Microsoft.Xna.Framework.Input.Mouse.GetState().HorizontalScrollWheelValue;
}
