/*
 * Wraps the MonoGame keyboard for the engine's input layer. Current turns the pressed keys into a
 * set of KeyboardInput values, IsKeyDown and IsKeyUp poll one key, Captured hands one
 * KeyboardCapture snapshot to a callback, and Trigger forwards to a keybind. With
 * InputFlags.FocusedOnly and an unfocused window, the queries return false and Captured skips its
 * callback.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

/// <summary>
/// Interact with the keyboard input
/// </summary>
public static class Keyboard
{
  public static HashSet<KeyboardInput> Current()
  {
    var state = Microsoft.Xna.Framework.Input.Keyboard.GetState();

    // The set relies on KeyboardInput equality by key, so a freshly built value matches a preset
    // such as KeyboardInput.W in Contains.
    return state.GetPressedKeys().Select(k => new KeyboardInput(k)).ToHashSet();
  }

  public static bool IsKeyDown(Keys key, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    var state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
    return state.IsKeyDown(key);
  }

  public static bool IsKeyUp(Keys key, InputFlags inputFlags = InputFlags.Default)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return false;
    }

    var state = Microsoft.Xna.Framework.Input.Keyboard.GetState();
    return state.IsKeyUp(key);
  }

  public static void Captured(Action<KeyboardCapture> block)
  {
    Captured(InputFlags.Default, block);
  }

  public static void Captured(InputFlags inputFlags, Action<KeyboardCapture> block)
  {
    if (inputFlags.HasFlag(InputFlags.FocusedOnly))
    {
      if (!Engine.IsFocused)
        return;
    }

    var capture = new KeyboardCapture();
    block(capture);
  }

  public static bool Trigger(IKeybind keybind)
  {
    return keybind.Trigger();
  }
}
