/*
 * Instance wrapper that answers pressed and released for controller buttons, keys or any IInput
 * through one overload set.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

public class Inputs
{
    public bool IsPressed(ControllerButton button, int? player = null) => Controller.IsPressed(button, player);

    public bool IsPressed(Keys key) => Keyboard.IsKeyDown(key);

    public bool IsPressed(IInput input) => input.IsPressed;

    /// <summary>
    /// With a null player, released means that no pad slot has the button pressed.
    /// </summary>
    public bool IsReleased(ControllerButton button, int? player = null) => !IsPressed(button, player);

    public bool IsReleased(Keys key) => Keyboard.IsKeyUp(key);

    public bool IsReleased(IInput input) => input.IsReleased;
}
