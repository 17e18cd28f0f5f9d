/*
 * Wraps a single ControllerButton as an IInput, so controller buttons can be used wherever IInput
 * is expected. Each button has one shared static instance, and pressed checks and values go
 * through Controller, which polls the pads at call time. Equality and hashing depend only on the
 * wrapped button.
 */
namespace Lycoris.Core.Input;

public class ControllerInput : IInput
{
    /// <summary>
    /// The constructor is private, so code outside this class picks one of these fields and never
    /// builds its own.
    /// </summary>
    public static readonly ControllerInput DPadUp = new(ControllerButton.DPadUp);
    public static readonly ControllerInput DPadDown = new(ControllerButton.DPadDown);
    public static readonly ControllerInput DPadLeft = new(ControllerButton.DPadLeft);
    public static readonly ControllerInput DPadRight = new(ControllerButton.DPadRight);
    public static readonly ControllerInput LTrigger = new(ControllerButton.LTrigger);
    public static readonly ControllerInput RTrigger = new(ControllerButton.RTrigger);
    public static readonly ControllerInput LBumper = new(ControllerButton.LBumper);
    public static readonly ControllerInput RBumper = new(ControllerButton.RBumper);
    public static readonly ControllerInput X = new(ControllerButton.X);
    public static readonly ControllerInput Y = new(ControllerButton.Y);
    public static readonly ControllerInput A = new(ControllerButton.A);
    public static readonly ControllerInput B = new(ControllerButton.B);
    public static readonly ControllerInput Start = new(ControllerButton.Start);
    public static readonly ControllerInput Select = new(ControllerButton.Select);
    public static readonly ControllerInput LStickButton = new(ControllerButton.LStickButton);
    public static readonly ControllerInput RStickButton = new(ControllerButton.RStickButton);
    /// <summary>
    /// A stick direction counts as pressed only when the stick leans that way: with left stick X at
    /// 0.2, LeftStickRight is pressed and LeftStickLeft is not.
    /// </summary>
    public static readonly ControllerInput LeftStickUp = new(ControllerButton.LeftStickUp);
    public static readonly ControllerInput LeftStickDown = new(ControllerButton.LeftStickDown);
    public static readonly ControllerInput LeftStickLeft = new(ControllerButton.LeftStickLeft);
    public static readonly ControllerInput LeftStickRight = new(ControllerButton.LeftStickRight);
    public static readonly ControllerInput RightStickUp = new(ControllerButton.RightStickUp);
    public static readonly ControllerInput RightStickDown = new(ControllerButton.RightStickDown);
    public static readonly ControllerInput RightStickLeft = new(ControllerButton.RightStickLeft);
    public static readonly ControllerInput RightStickRight = new(ControllerButton.RightStickRight);

    private readonly ControllerButton button;

    private ControllerInput(ControllerButton button) => this.button = button;

    /// <summary>
    /// No player number is passed, so this is true when any pad slot has the button pressed.
    /// </summary>
    public bool IsPressed => Controller.IsPressed(button);

    public bool IsPressedBy(int playerNumber) => Controller.IsPressed(button, playerNumber);

    /// <summary>
    /// Raw value for one pad: 0 or 1 for buttons, the pull amount for triggers, a signed axis for
    /// stick directions.
    /// </summary>
    public float ValueFor(int playerNumber) => Controller.ValueOf(button, playerNumber);

    public bool Equals(ControllerInput other) => button == other.button;

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Checks the exact runtime type first, so the cast cannot throw and only another object of
        // the same type can compare equal.
        return obj.GetType() == GetType() && Equals((ControllerInput)obj);
    }

    /// <summary>
    /// The enum's integer value, which agrees with Equals because Equals compares only the button.
    /// </summary>
    public override int GetHashCode() => (int)button;
}
