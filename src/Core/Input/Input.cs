/*
 * Static catalogue of input instances grouped by device. Controller fields reuse the shared
 * ControllerInput instances and keyboard fields the KeyboardInput ones, so a field here and its
 * source are the same object and compare equal either way. Mixed and Mouse are nested classes, so
 * those inputs are reached as Input.Mixed.Up or Input.Mouse.LeftButton. Each field is read from
 * its source class when Input's statics initialize, which makes that source class initialize
 * first.
 */
namespace Lycoris.Core.Input;

public static class Input
{
    #region Controller

    /// <summary>
    /// Each entry copies a reference, so checking it polls every pad slot through Controller.
    /// </summary>
    public static readonly ControllerInput DPadUp = ControllerInput.DPadUp;
    public static readonly ControllerInput DPadDown = ControllerInput.DPadDown;
    public static readonly ControllerInput DPadLeft = ControllerInput.DPadLeft;
    public static readonly ControllerInput DPadRight = ControllerInput.DPadRight;
    /// <summary>
    /// Triggers report their pull amount, so these count as pressed at any pull above zero.
    /// </summary>
    public static readonly ControllerInput LTrigger = ControllerInput.LTrigger;
    public static readonly ControllerInput RTrigger = ControllerInput.RTrigger;
    public static readonly ControllerInput LBumper = ControllerInput.LBumper;
    public static readonly ControllerInput RBumper = ControllerInput.RBumper;
    /// <summary>
    /// Prefixed with Controller because X, Y, A and B name keyboard inputs further down in this
    /// same class.
    /// </summary>
    public static readonly ControllerInput ControllerX = ControllerInput.X;
    public static readonly ControllerInput ControllerY = ControllerInput.Y;
    public static readonly ControllerInput ControllerA = ControllerInput.A;
    public static readonly ControllerInput ControllerB = ControllerInput.B;
    /// <summary>
    /// Select wraps the button MonoGame calls Back.
    /// </summary>
    public static readonly ControllerInput Start = ControllerInput.Start;
    public static readonly ControllerInput Select = ControllerInput.Select;
    public static readonly ControllerInput LStickButton = ControllerInput.LStickButton;
    public static readonly ControllerInput RStickButton = ControllerInput.RStickButton;
    /// <summary>
    /// Stick directions, each reading a signed axis from its stick, with the opposite direction
    /// negated.
    /// </summary>
    public static readonly ControllerInput LeftStickUp = ControllerInput.LeftStickUp;
    public static readonly ControllerInput LeftStickDown = ControllerInput.LeftStickDown;
    public static readonly ControllerInput LeftStickLeft = ControllerInput.LeftStickLeft;
    public static readonly ControllerInput LeftStickRight = ControllerInput.LeftStickRight;
    public static readonly ControllerInput RightStickUp = ControllerInput.RightStickUp;
    public static readonly ControllerInput RightStickDown = ControllerInput.RightStickDown;
    public static readonly ControllerInput RightStickLeft = ControllerInput.RightStickLeft;
    public static readonly ControllerInput RightStickRight = ControllerInput.RightStickRight;

    #endregion

    #region Keyboard

    /// <summary>
    /// Letter keys in QWERTY row order, each the KeyboardInput instance with the same name.
    /// </summary>
    public static readonly KeyboardInput Q = KeyboardInput.Q;
    public static readonly KeyboardInput W = KeyboardInput.W;
    public static readonly KeyboardInput E = KeyboardInput.E;
    public static readonly KeyboardInput R = KeyboardInput.R;
    public static readonly KeyboardInput T = KeyboardInput.T;
    public static readonly KeyboardInput Y = KeyboardInput.Y;
    public static readonly KeyboardInput U = KeyboardInput.U;
    public static readonly KeyboardInput I = KeyboardInput.I;
    public static readonly KeyboardInput O = KeyboardInput.O;
    public static readonly KeyboardInput P = KeyboardInput.P;
    public static readonly KeyboardInput A = KeyboardInput.A;
    public static readonly KeyboardInput S = KeyboardInput.S;
    public static readonly KeyboardInput D = KeyboardInput.D;
    public static readonly KeyboardInput F = KeyboardInput.F;
    public static readonly KeyboardInput G = KeyboardInput.G;
    public static readonly KeyboardInput H = KeyboardInput.H;
    public static readonly KeyboardInput J = KeyboardInput.J;
    public static readonly KeyboardInput K = KeyboardInput.K;
    public static readonly KeyboardInput L = KeyboardInput.L;
    public static readonly KeyboardInput Z = KeyboardInput.Z;
    public static readonly KeyboardInput X = KeyboardInput.X;
    public static readonly KeyboardInput C = KeyboardInput.C;
    public static readonly KeyboardInput V = KeyboardInput.V;
    public static readonly KeyboardInput B = KeyboardInput.B;
    public static readonly KeyboardInput N = KeyboardInput.N;
    public static readonly KeyboardInput M = KeyboardInput.M;
    /// <summary>
    /// Number pad digits, ordered 1 through 9 and then 0.
    /// </summary>
    public static readonly KeyboardInput Numpad1 = KeyboardInput.Numpad1;
    public static readonly KeyboardInput Numpad2 = KeyboardInput.Numpad2;
    public static readonly KeyboardInput Numpad3 = KeyboardInput.Numpad3;
    public static readonly KeyboardInput Numpad4 = KeyboardInput.Numpad4;
    public static readonly KeyboardInput Numpad5 = KeyboardInput.Numpad5;
    public static readonly KeyboardInput Numpad6 = KeyboardInput.Numpad6;
    public static readonly KeyboardInput Numpad7 = KeyboardInput.Numpad7;
    public static readonly KeyboardInput Numpad8 = KeyboardInput.Numpad8;
    public static readonly KeyboardInput Numpad9 = KeyboardInput.Numpad9;
    public static readonly KeyboardInput Numpad0 = KeyboardInput.Numpad0;
    /// <summary>
    /// Up, Down, Left and Right here are keyboard keys, separate from the D-pad and stick fields
    /// above and from those in Mixed.
    /// </summary>
    public static readonly KeyboardInput PageUp = KeyboardInput.PageUp;
    public static readonly KeyboardInput PageDown = KeyboardInput.PageDown;
    public static readonly KeyboardInput Up = KeyboardInput.Up;
    public static readonly KeyboardInput Down = KeyboardInput.Down;
    public static readonly KeyboardInput Left = KeyboardInput.Left;
    public static readonly KeyboardInput Right = KeyboardInput.Right;
    public static readonly KeyboardInput Enter = KeyboardInput.Enter;
    public static readonly KeyboardInput Backspace = KeyboardInput.Backspace;
    public static readonly KeyboardInput Space = KeyboardInput.Space;
    public static readonly KeyboardInput Escape = KeyboardInput.Escape;
    public static readonly KeyboardInput Delete = KeyboardInput.Delete;
    public static readonly KeyboardInput Minus = KeyboardInput.Minus;
    public static readonly KeyboardInput Plus = KeyboardInput.Plus;
#pragma warning disable CA1707

    /// <summary>
    /// Nested so that its Up, Down, Left, Right and Enter do not collide with the keyboard fields
    /// of the same names; each field copies the MixedInput instance named the same.
    /// </summary>
    public static class Mixed
    {
        public static readonly MixedInput Up = MixedInput.Up;
        public static readonly MixedInput Down = MixedInput.Down;
        public static readonly MixedInput Left = MixedInput.Left;
        public static readonly MixedInput Right = MixedInput.Right;
        public static readonly MixedInput Enter = MixedInput.Enter;
        public static readonly MixedInput Back = MixedInput.Back;
        /// <summary>
        /// MoveForward through MoveRight are MixedInput instances of their own, apart from Up,
        /// Down, Left and Right above.
        /// </summary>
        public static readonly MixedInput MoveForward = MixedInput.MoveForward;
        public static readonly MixedInput MoveBackward = MixedInput.MoveBackward;
        public static readonly MixedInput MoveLeft = MixedInput.MoveLeft;
        public static readonly MixedInput MoveRight = MixedInput.MoveRight;
    }

    #endregion

    #region Mouse

    /// <summary>
    /// Mouse buttons, reached as Input.Mouse.LeftButton and so on, each copying the MouseInput
    /// instance of the same name.
    /// </summary>
    public static class Mouse
    {
        public static readonly MouseInput LeftButton = MouseInput.LeftButton;
        public static readonly MouseInput RightButton = MouseInput.RightButton;
        public static readonly MouseInput MiddleButton = MouseInput.MiddleButton;
        /// <summary>
        /// XButton1 and XButton2 keep MonoGame's names for the two extra mouse buttons.
        /// </summary>
        public static readonly MouseInput XButton1 = MouseInput.XButton1;
        public static readonly MouseInput XButton2 = MouseInput.XButton2;
    }

    #endregion
#pragma warning restore CA1707
}
