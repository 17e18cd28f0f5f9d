namespace Lycoris.Core.Input;

/// <summary>
/// Represents a mixed input option.
/// Mixed inputs allow the user to use multiple physical devices, including keyboard and mouse, controllers, etc.
/// </summary>
public class MixedInput : IInput
{
  private readonly IInput[] inputs;

  /// <summary>
  /// Private, so only the presets below exist. Inputs may themselves be MixedInput, which nests the
  /// checks.
  /// </summary>
  private MixedInput(params IInput[] inputs)
  {
    this.inputs = inputs;
  }

  /// <summary>
  /// Checks if this input is currently being pressed.
  /// </summary>
  /// <remarks>
  /// Returns `true` if any of the inputs it contains is currently being pressed.
  /// </remarks>
  public bool IsPressed => inputs.Any(i => i.IsPressed);
  
  /// <summary>
  /// Checks if this input is not being pressed.
  /// </summary>
  /// <remarks>
  /// Returns `true` only if all of the inputs it contains are released.
  /// </remarks>
  public bool IsReleased => inputs.All(i => i.IsReleased);
  
  
  #region Preset definitions
  
  /// <summary>
  /// Directions accept the arrow key, the D-pad or the right stick.
  /// </summary>
  public static readonly MixedInput Up = new(KeyboardInput.Up, ControllerInput.DPadUp, ControllerInput.RightStickUp);
  public static readonly MixedInput Down = new(KeyboardInput.Down, ControllerInput.DPadDown, ControllerInput.RightStickDown);
  public static readonly MixedInput Left = new(KeyboardInput.Left, ControllerInput.DPadLeft, ControllerInput.RightStickLeft);
  public static readonly MixedInput Right = new(KeyboardInput.Right, ControllerInput.DPadRight, ControllerInput.RightStickRight);
  
  public static readonly MixedInput Enter = new(KeyboardInput.Enter, ControllerInput.Start, ControllerInput.A);
  public static readonly MixedInput Back = new(KeyboardInput.Backspace, KeyboardInput.Escape, ControllerInput.Select, ControllerInput.B);

  /// <summary>
  /// These reference Up, Down, Left and Right, so those fields must stay declared above. Static
  /// initializers run in textual order, and a reference to a later field would read null.
  /// </summary>
  public static readonly MixedInput MoveForward = new(KeyboardInput.W, Up);
  public static readonly MixedInput MoveBackward = new(KeyboardInput.S, Down);
  public static readonly MixedInput MoveLeft = new(KeyboardInput.A, Left);
  public static readonly MixedInput MoveRight = new(KeyboardInput.D, Right);
  
  public static readonly MixedInput N1 = new(KeyboardInput.D1, KeyboardInput.Numpad1);
  public static readonly MixedInput N2 = new(KeyboardInput.D2, KeyboardInput.Numpad2);
  public static readonly MixedInput N3 = new(KeyboardInput.D3, KeyboardInput.Numpad3);
  public static readonly MixedInput N4 = new(KeyboardInput.D4, KeyboardInput.Numpad4);
  public static readonly MixedInput N5 = new(KeyboardInput.D5, KeyboardInput.Numpad5);
  public static readonly MixedInput N6 = new(KeyboardInput.D6, KeyboardInput.Numpad6);
  public static readonly MixedInput N7 = new(KeyboardInput.D7, KeyboardInput.Numpad7);
  public static readonly MixedInput N8 = new(KeyboardInput.D8, KeyboardInput.Numpad8);
  public static readonly MixedInput N9 = new(KeyboardInput.D9, KeyboardInput.Numpad9);
  public static readonly MixedInput N0 = new(KeyboardInput.D0, KeyboardInput.Numpad0);
  
  public static readonly MixedInput Shift = new(KeyboardInput.LShift, KeyboardInput.RShift);
  public static readonly MixedInput Alt = new(KeyboardInput.LAlt, KeyboardInput.RAlt);

  #endregion
}
