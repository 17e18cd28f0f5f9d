/*
 * Snapshots the keyboard once, when the object is created, so every query on one instance reads
 * the same state; the focus check still reads Engine.IsFocused live on each call.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

/// <summary>
/// Caches the current keyboard state
/// </summary>
public class KeyboardCapture
{
  private KeyboardState state = Microsoft.Xna.Framework.Input.Keyboard.GetState();

  public bool IsKeyDown(Keys key, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }
    return state.IsKeyDown(key);
  }

  public bool IsKeyUp(Keys key, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }
    return state.IsKeyUp(key);
  }

  public Keys[] Keys => state.GetPressedKeys();
}
