/*
 * Snapshot of one gamepad's state, taken when the capture is built, that turns any
 * ControllerButton into a float value, with IsPressed meaning that value is above zero. Controller
 * builds a capture for each query, and the stick properties expose the raw thumbstick vectors that
 * the stick direction entries are derived from.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

public class ControllerCapture
{
    /// <summary>
    /// Set only in the constructor and never read from the pad again, so a capture kept across
    /// frames keeps reporting the old input.
    /// </summary>
    private GamePadState state;

    private ControllerCapture(int playerNumber) => state = GamePad.GetState(playerNumber);

    /// <summary>
    /// Each call polls the pad anew, with no caching per player.
    /// </summary>
    public static ControllerCapture Of(int playerNumber) => new(playerNumber);

    /// <summary>
    /// Strictly above zero, with no dead zone applied here: a trigger pulled to 0.05 already counts
    /// as pressed, while exactly 0 does not.
    /// </summary>
    public bool IsPressed(ControllerButton button) => ValueOf(button) > 0f;

    /// <summary>
    /// Raw stick vectors: for a left stick at (0.3, -0.8), ValueOf gives LeftStickDown 0.8,
    /// LeftStickUp -0.8, LeftStickRight 0.3 and LeftStickLeft -0.3.
    /// </summary>
    public Vector2 LeftStick => state.ThumbSticks.Left;
    public Vector2 RightStick => state.ThumbSticks.Right;

    /// <summary>
    /// Buttons map to 0 or 1 and triggers to their pull amount. Stick directions return a signed
    /// axis value: stick X of 0.4 gives Right 0.4 and Left -0.4, and negative values count as
    /// released. MonoGame's stick Y is positive up. Unknown buttons throw.
    /// </summary>
    public float ValueOf(ControllerButton button)
        => button switch
        {
            ControllerButton.DPadUp => state.DPad.Up == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.DPadDown => state.DPad.Down == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.DPadLeft => state.DPad.Left == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.DPadRight => state.DPad.Right == ButtonState.Pressed ? 1f : 0f,

            ControllerButton.LTrigger => state.Triggers.Left,
            ControllerButton.RTrigger => state.Triggers.Right,
            ControllerButton.LBumper => state.Buttons.LeftShoulder == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.RBumper => state.Buttons.RightShoulder == ButtonState.Pressed ? 1f : 0f,

            ControllerButton.X => state.Buttons.X == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.Y => state.Buttons.Y == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.A => state.Buttons.A == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.B => state.Buttons.B == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.Start => state.Buttons.Start == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.Select => state.Buttons.Back == ButtonState.Pressed ? 1f : 0f,

            ControllerButton.LStickButton => state.Buttons.LeftStick == ButtonState.Pressed ? 1f : 0f,
            ControllerButton.RStickButton => state.Buttons.RightStick == ButtonState.Pressed ? 1f : 0f,

            ControllerButton.LeftStickUp => LeftStick.Y,
            ControllerButton.LeftStickDown => LeftStick.Y * -1,
            ControllerButton.LeftStickLeft => LeftStick.X * -1,
            ControllerButton.LeftStickRight => LeftStick.X,
            ControllerButton.RightStickUp => RightStick.Y,
            ControllerButton.RightStickDown => RightStick.Y * -1,
            ControllerButton.RightStickLeft => RightStick.X * -1,
            ControllerButton.RightStickRight => RightStick.X,
            
            _ => throw new ArgumentOutOfRangeException(nameof(button), button, null)
        };
}
