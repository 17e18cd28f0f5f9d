/*
 * Wraps one MonoGame key as an IInput whose IsPressed and IsReleased poll the keyboard through
 * Keyboard with default flags. Equality and hashing use only the wrapped key, so separately built
 * instances for the same key behave as one value in sets and dictionaries, which Keyboard.Current
 * and key-sequence matching depend on. Static fields provide shared instances for common keys.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

/// <summary>
/// Represents a keyboard key input
/// </summary>
public class KeyboardInput : IInput
{
  /// <summary>
  /// The only state; it drives equality, hashing and both press queries.
  /// </summary>
  private readonly Keys key;


  public KeyboardInput(Keys key)
  {
    this.key = key;
  }

  public bool IsPressed => Keyboard.IsKeyDown(key);
  public bool IsReleased => Keyboard.IsKeyUp(key);

  /// <summary>
  /// Compares wrapped keys only, not references, so two distinct instances of the same key are
  /// equal.
  /// </summary>
  public bool Equals(KeyboardInput other)
  {
    return key == other.key;
  }

  /// <summary>
  /// Runs from cheapest to strictest check: null is never equal, the same reference always is, and
  /// a different runtime type, such as a subclass, is rejected before the cast so the cast cannot
  /// fail.
  /// </summary>
  public override bool Equals(object? obj)
  {
    if (obj is null)
      return false;

    if (ReferenceEquals(this, obj))
      return true;

    if (obj.GetType() != GetType())
      return false;

    return Equals((KeyboardInput)obj);
  }

  /// <summary>
  /// Returns the key's enum value, so equal keys give equal hashes as Equals requires; for example,
  /// two instances built from Keys.A land in the same HashSet bucket and count as one entry.
  /// </summary>
  public override int GetHashCode()
  {
    return (int)key;
  }



  #region Keys

  /// <summary>
  /// Shared presets; because equality is by key, comparing against these works the same as
  /// comparing against any instance built from the same Keys value.
  /// </summary>
  public static readonly KeyboardInput Q = new(Keys.Q);
  public static readonly KeyboardInput W = new(Keys.W);
  public static readonly KeyboardInput E = new(Keys.E);
  public static readonly KeyboardInput R = new(Keys.R);
  public static readonly KeyboardInput T = new(Keys.T);
  public static readonly KeyboardInput Y = new(Keys.Y);
  public static readonly KeyboardInput U = new(Keys.U);
  public static readonly KeyboardInput I = new(Keys.I);
  public static readonly KeyboardInput O = new(Keys.O);
  public static readonly KeyboardInput P = new(Keys.P);
  public static readonly KeyboardInput A = new(Keys.A);
  public static readonly KeyboardInput S = new(Keys.S);
  public static readonly KeyboardInput D = new(Keys.D);
  public static readonly KeyboardInput F = new(Keys.F);
  public static readonly KeyboardInput G = new(Keys.G);
  public static readonly KeyboardInput H = new(Keys.H);
  public static readonly KeyboardInput J = new(Keys.J);
  public static readonly KeyboardInput K = new(Keys.K);
  public static readonly KeyboardInput L = new(Keys.L);
  public static readonly KeyboardInput Z = new(Keys.Z);
  public static readonly KeyboardInput X = new(Keys.X);
  public static readonly KeyboardInput C = new(Keys.C);
  public static readonly KeyboardInput V = new(Keys.V);
  public static readonly KeyboardInput B = new(Keys.B);
  public static readonly KeyboardInput N = new(Keys.N);
  public static readonly KeyboardInput M = new(Keys.M);

  /// <summary>
  /// Top-row digit keys; Keys.D0 to Keys.D9 are the main keyboard digits, not the numeric keypad,
  /// which follows below.
  /// </summary>
  public static readonly KeyboardInput D1 = new(Keys.D1);
  public static readonly KeyboardInput D2 = new(Keys.D2);
  public static readonly KeyboardInput D3 = new(Keys.D3);
  public static readonly KeyboardInput D4 = new(Keys.D4);
  public static readonly KeyboardInput D5 = new(Keys.D5);
  public static readonly KeyboardInput D6 = new(Keys.D6);
  public static readonly KeyboardInput D7 = new(Keys.D7);
  public static readonly KeyboardInput D8 = new(Keys.D8);
  public static readonly KeyboardInput D9 = new(Keys.D9);
  public static readonly KeyboardInput D0 = new(Keys.D0);

  public static readonly KeyboardInput Numpad1 = new(Keys.NumPad1);
  public static readonly KeyboardInput Numpad2 = new(Keys.NumPad2);
  public static readonly KeyboardInput Numpad3 = new(Keys.NumPad3);
  public static readonly KeyboardInput Numpad4 = new(Keys.NumPad4);
  public static readonly KeyboardInput Numpad5 = new(Keys.NumPad5);
  public static readonly KeyboardInput Numpad6 = new(Keys.NumPad6);
  public static readonly KeyboardInput Numpad7 = new(Keys.NumPad7);
  public static readonly KeyboardInput Numpad8 = new(Keys.NumPad8);
  public static readonly KeyboardInput Numpad9 = new(Keys.NumPad9);
  public static readonly KeyboardInput Numpad0 = new(Keys.NumPad0);

  public static readonly KeyboardInput PageUp = new(Keys.PageUp);
  public static readonly KeyboardInput PageDown = new(Keys.PageDown);
  public static readonly KeyboardInput Up = new(Keys.Up);
  public static readonly KeyboardInput Down = new(Keys.Down);
  public static readonly KeyboardInput Left = new(Keys.Left);
  public static readonly KeyboardInput Right = new(Keys.Right);
  public static readonly KeyboardInput Enter = new(Keys.Enter);
  /// <summary>
  /// Several presets rename the MonoGame member: Backspace wraps Keys.Back, and Minus and Plus wrap
  /// the OemMinus and OemPlus keys.
  /// </summary>
  public static readonly KeyboardInput Backspace = new(Keys.Back);
  public static readonly KeyboardInput Space = new(Keys.Space);
  public static readonly KeyboardInput Escape = new(Keys.Escape);
  public static readonly KeyboardInput Delete = new(Keys.Delete);
  public static readonly KeyboardInput Minus = new(Keys.OemMinus);
  public static readonly KeyboardInput Plus = new(Keys.OemPlus);

  /// <summary>
  /// Left and right modifiers are separate keys here; MixedInput.Shift and MixedInput.Alt combine
  /// each pair.
  /// </summary>
  public static readonly KeyboardInput LShift = new(Keys.LeftShift);
  public static readonly KeyboardInput RShift = new(Keys.RightShift);
  public static readonly KeyboardInput LAlt = new(Keys.LeftAlt);
  public static readonly KeyboardInput RAlt = new(Keys.RightAlt);
  public static readonly KeyboardInput LCtrl = new(Keys.LeftControl);
  public static readonly KeyboardInput RCtrl = new(Keys.RightControl);
  #endregion Keys
}
