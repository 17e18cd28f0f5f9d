/*
 * Drives real input at the level MonoGame reads it and checks that Lycoris's keyboard, mouse,
 * controller, keybind and sequence APIs report it. Keys are swapped into MonoGame's static key
 * list by reflection through Press, the pointer is moved with XTest over a separate X connection,
 * the wheel and window focus are set through private fields, and a controller is created as a
 * virtual SDL joystick. State read by engine code is set or read inside fixture.Run, and
 * fixture.Frames lets the engine poll it. Dispose puts the window's own key list back after each
 * test.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Lycoris.Core;
using Lycoris.Core.Input;
using Lycoris.Core.Object;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Keyboard = Lycoris.Core.Input.Keyboard;
using KeyboardInput = Lycoris.Core.Input.KeyboardInput;
using Mouse = Lycoris.Core.Input.Mouse;
using XnaKeyboard = Microsoft.Xna.Framework.Input.Keyboard;
using XnaMouse = Microsoft.Xna.Framework.Input.Mouse;

namespace Lycoris.Tests;

/// <summary>
/// Sets input where MonoGame's SDL window would: the key list it keeps, the X server's pointer
/// (through XTest), its wheel count, its focus flag, and a virtual SDL game controller.
/// </summary>
[Collection("Engine")]
public class InputTests(EngineFixture fixture) : IDisposable
{
    /// <summary>
    /// Selects the private static members that the reflection below reads and calls.
    /// </summary>
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
    /// <summary>
    /// MonoGame's private method that installs the key list the keyboard state is read from; Press
    /// hands it a new list each time.
    /// </summary>
    private static readonly MethodInfo SetKeys = typeof(XnaKeyboard).GetMethod("SetKeys", Hidden)!;
    /// <summary>
    /// Read when each test instance is built, before any Press, so Dispose can give the window its
    /// own list back.
    /// </summary>
    private readonly object windowKeys = typeof(XnaKeyboard).GetField("_keys", Hidden)!.GetValue(null);

    public void Dispose() => SetKeys.Invoke(null, [windowKeys]);

    /// <summary>
    /// Called with no keys it installs an empty list, which releases every key.
    /// </summary>
    private static void Press(params Keys[] keys) => SetKeys.Invoke(null, [keys.ToList()]);

    /// <summary>
    /// A component that records MoveForward on every engine update and fires a W + left Shift
    /// keybind.
    /// </summary>
    private class Reader : InputController
    {
        internal readonly List<bool> Forward = [];
        /// <summary>
        /// Counts keybind firings.
        /// </summary>
        internal int Fired;
        private readonly Keybind bind;

        public Reader() => bind = new Keybind(() => Fired++, KeyboardInput.W, KeyboardInput.LShift);

        protected internal override void Update()
        {
            // One entry per Update call, so the list holds the per-frame history.
            Forward.Add(Input.Mixed.MoveForward.IsPressed);
            bind.Trigger();
        }
    }

    [Fact]
    public void KeysOfTheWindowReachAnObjectsUpdate()
    {
        var reader = fixture.Run(() => GameObject.Create<GameObject>().AddComponent<Reader>());
        // Frames before the press give the history a leading false.
        fixture.Frames(2);
        Press(Keys.W, Keys.LeftShift);
        fixture.Frames(3);
        Press();
        fixture.Frames(2);

        var (forward, fired) = fixture.Run(() => (reader.Forward.ToList(), reader.Fired));
        // Keeps only the entries where the value changes, so false, true, false means W counted as
        // pressed in one unbroken run. The bind held over three frames fires once.
        Assert.Equal([false, true, false], forward.Where((f, i) => i == 0 || f != forward[i - 1]));
        Assert.Equal(1, fired);
        // Destroyed so the component stops updating during later tests.
        fixture.Run(() => GameObject.Destroy(reader.GameObject));
    }

    [Fact]
    public void CapturesKeepTheirSnapshotAndInputsAgree()
    {
        // Taken before the press; a capture is a snapshot and keeps this state afterwards.
        var before = new KeyboardCapture();
        Press(Keys.Right, Keys.D1);
        var during = new KeyboardCapture();
        var inputs = new Inputs();

        Assert.True(before.IsKeyUp(Keys.Right));
        Assert.True(during.IsKeyDown(Keys.Right));
        // Keys come back in the order they were pressed.
        Assert.Equal([Keys.Right, Keys.D1], during.Keys);
        Assert.Equal(new HashSet<KeyboardInput> { KeyboardInput.Right, KeyboardInput.D1 }, Keyboard.Current());
        // The digit 1 key counts as MixedInput.N1, and the Right arrow as MixedInput.Right.
        Assert.True(inputs.IsPressed(Keys.D1) && inputs.IsPressed(MixedInput.N1) && inputs.IsPressed(MixedInput.Right));
        Assert.True(inputs.IsReleased(Keys.Left) && inputs.IsReleased(MixedInput.Left) && MixedInput.MoveLeft.IsReleased);
        Assert.False(MixedInput.Right.IsReleased || KeyboardInput.D1.IsReleased);
        Press();
        // After the release the earlier capture still shows Right down, while the live input
        // reports it released.
        Assert.True(during.IsKeyDown(Keys.Right));
        Assert.True(KeyboardInput.Right.IsReleased);
    }

    [Fact]
    public void FocusedOnlyIgnoresInputWhileTheWindowIsInactive()
    {
        // The Game's private platform object holds the IsActive flag that focus is read from.
        var platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var active = platform.FieldType.GetProperty("IsActive")!;
        var ran = new List<string>();
        Press(Keys.W);
        var (focused, down, downFocused, capturedFocused) = fixture.Run(() =>
        {
            // Marks the window inactive only inside this engine step; the finally block restores
            // it even if a call throws.
            active.SetValue(platform.GetValue(Running.Engine), false);
            try
            {
                Keyboard.Captured(InputFlags.FocusedOnly, _ => ran.Add("keyboard focused"));
                Keyboard.Captured(_ => ran.Add("keyboard"));
                Mouse.Captured(InputFlags.FocusedOnly, _ => ran.Add("mouse focused"));
                Mouse.Captured(_ => ran.Add("mouse"));
                // Plain IsKeyDown ignores focus and sees W; the FocusedOnly forms, live or from a
                // capture, report it up.
                return (Engine.IsFocused, Keyboard.IsKeyDown(Keys.W), Keyboard.IsKeyDown(Keys.W, InputFlags.FocusedOnly),
                    new KeyboardCapture().IsKeyDown(Keys.W, InputFlags.FocusedOnly));
            }
            finally
            {
                active.SetValue(platform.GetValue(Running.Engine), true);
            }
        });

        Assert.Equal((false, true, false, false), (focused, down, downFocused, capturedFocused));
        // Only the callbacks registered without FocusedOnly ran.
        Assert.Equal(["keyboard", "mouse"], ran);
        // With focus restored, FocusedOnly sees W again.
        Assert.True(Keyboard.IsKeyDown(Keys.W, InputFlags.FocusedOnly));
    }

    [Fact]
    public void MouseButtonsPositionAndWheelAreCapturedWithDeltas()
    {
        // A null name opens the display named by the DISPLAY environment variable, as Xlib does.
        var display = X.XOpenDisplay(IntPtr.Zero);
        // XSync flushes the faked events to the X server; the two frames let the engine poll the
        // new pointer state.
        void Pointer(Action<IntPtr> action)
        {
            action(display);
            X.XSync(display, false);
            fixture.Frames(2);
        }

        // Screen -1 means the current screen, and 0 means no delay.
        Pointer(d => X.XTestFakeMotionEvent(d, -1, 100, 100, 0));
        var first = fixture.Run(() => Mouse.Capture);
        Pointer(d =>
        {
            // Moving from (100, 100) to (130, 90) gives the delta (30, -10) checked below, since
            // screen Y grows downward.
            X.XTestFakeMotionEvent(d, -1, 130, 90, 0);
            // X button 1 is the left button.
            X.XTestFakeButtonEvent(d, 1, true, 0);
        });
        var scroll = typeof(XnaMouse).GetField("ScrollY", Hidden)!;
        var (second, pressed, position, wheel) = fixture.Run(() =>
        {
            // Adds 240 to the wheel count in the same engine step that reads it, so the second
            // capture's scroll is 240 past the first's.
            scroll.SetValue(null, (int)scroll.GetValue(null)! + 240);
            MouseCapture capture = null;
            Mouse.Captured(c => capture = c);
            return (capture, (Mouse.IsPressed(MouseButton.Left), MouseInput.LeftButton.IsPressed, Input.Mouse.LeftButton.IsPressed),
                Mouse.Position, Mouse.Scroll);
        });
        // Releasing the button lets the later check see Left released.
        Pointer(d => X.XTestFakeButtonEvent(d, 1, false, 0));
        X.XCloseDisplay(display);

        // The first capture was taken before the press, the second while the left button was held.
        Assert.True(first.IsReleased(MouseButton.Left) && second.IsPressed(MouseButton.Left));
        Assert.True(second.IsReleased(MouseButton.Right) && !second.IsPressed(MouseButton.Middle));
        Assert.Equal((true, true, true), pressed);
        Assert.True(fixture.Run(() => Mouse.IsReleased(MouseButton.Left) && MouseInput.LeftButton.IsReleased));
        Assert.Equal(new MouseCaptureDelta(new Vector2(30, -10), 240, 0), second.Delta(first));
        Assert.Equal((second.Position.ToVector2(), second.Scroll), (position, wheel));
    }

    [Fact]
    public void ControllerButtonsSticksAndTriggersAreRead()
    {
        // Attached on the engine's thread, as the other SDL calls are.
        var pad = fixture.Run(VirtualPad.Attach);
        try
        {
            fixture.Run(() =>
            {
                pad.Button(0, true);
                pad.Button(11, true);
                // Axis 1 at its minimum reads as LeftStickUp, and axis 2 at its maximum as
                // RightStickRight. Axis 4 at its minimum is an unpulled trigger. Axis 5 at 0 is
                // mid-range, a pull of about 0.5.
                pad.Axis(1, short.MinValue);
                pad.Axis(2, short.MaxValue);
                pad.Axis(4, short.MinValue);
                pad.Axis(5, 0);
            });
            // Two frames so the engine polls the pad's new state.
            fixture.Frames(2);
            fixture.Run(() =>
            {
                var capture = ControllerCapture.Of(0);
                Assert.True(Controller.IsPressed(ControllerButton.A) && Controller.IsPressed(ControllerButton.A, 0));
                Assert.False(Controller.IsPressed(ControllerButton.B, 0) || Controller.IsPressedByAll(ControllerButton.A));
                Assert.True(ControllerInput.A.IsPressed && ControllerInput.A.IsPressedBy(0) && Input.DPadUp.IsPressed);
                Assert.True(capture.IsPressed(ControllerButton.LeftStickUp));
                Assert.False(capture.IsPressed(ControllerButton.LeftStickDown));
                Assert.True(capture.IsPressed(ControllerButton.RightStickRight) && MixedInput.Right.IsPressed);
                Assert.InRange(ControllerInput.RTrigger.ValueFor(0), 0.45f, 0.55f);
                Assert.True(new Inputs().IsReleased(ControllerButton.LTrigger, 0));
                Controller.Capture(0, c => Assert.True(c.IsPressed(ControllerButton.DPadUp)));
            });
        }
        finally
        {
            // Detached in finally so a failed assert does not leave the pad attached; the
            // following frame lets the engine see it is gone, and A then reads released.
            fixture.Run(pad.Detach);
            fixture.Frames(1);
        }
        Assert.False(fixture.Run(() => ControllerInput.A.IsPressed));
    }

    [Fact]
    public void KeybindsFireOncePerPressUnlessRetriggerIsAllowed()
    {
        var fired = 0;
        // Either the left or the right Ctrl combined with S fires the callback.
        var save = new Keybind(() => fired++, [KeyboardInput.LCtrl, KeyboardInput.S], [KeyboardInput.RCtrl, KeyboardInput.S]);
        var repeat = Keybind.Of(Keys.Space);
        // With retrigger allowed, each Trigger call fires while the key is held.
        repeat.AllowRetrigger = true;

        Press(Keys.S);
        // S alone matches neither combination.
        Assert.False(save.Trigger());
        Press(Keys.LeftControl, Keys.S);
        Assert.True(Keyboard.Trigger(save));
        // Still held, so it does not fire again.
        Assert.False(save.Trigger());
        Press(Keys.RightControl, Keys.S);
        // Moving from left to right Ctrl while S stays down does not count as a new press.
        Assert.False(save.Trigger());
        Press();
        // Releasing everything re-arms the bind, so the next right Ctrl + S fires.
        Assert.False(save.Trigger());
        Press(Keys.RightControl, Keys.S);
        Assert.True(save.Trigger());
        Assert.Equal(2, fired);

        Press(Keys.Space);
        Assert.True(repeat.Trigger() && repeat.Trigger());
    }

    /// <summary>
    /// Each row gives the expected number of firings and the keys held at each step. Only the first
    /// row, with A then B, fires; a C between them, a pause, or A seen on a single step does not.
    /// </summary>
    public static TheoryData<int, Keys[][]> Sequences => new()
    {
        { 1, [[Keys.A], [Keys.A], [Keys.B], [Keys.B], []] },
        { 0, [[Keys.A], [Keys.A], [Keys.C], [Keys.B], [Keys.B], []] },
        { 0, [[Keys.A], [Keys.A], null, [Keys.B], [Keys.B], []] },
        { 0, [[Keys.A], [Keys.B], [Keys.B], []] },
    };

    /// <summary>A null step waits longer than the sequence's threshold.</summary>
    [Theory]
    [MemberData(nameof(Sequences))]
    public void SequencesFireOnlyForTheKeysInOrderWithinTheThreshold(int expected, Keys[][] steps)
    {
        var fired = 0;
        var sequence = new KeybindSequence(() => fired++, KeyboardInput.A, KeyboardInput.B);
        foreach (var step in steps)
        {
            if (step == null)
            {
                Thread.Sleep(300);
                continue;
            }
            Press(step);
            // Called once per step, after that step's keys are installed.
            sequence.Trigger();
        }

        Assert.Equal(expected, fired);
    }

    private static class Running
    {
        /// <summary>
        /// Reads the engine's private static instance field.
        /// </summary>
        internal static Engine Engine => (Engine)typeof(Engine).GetField("instance", Hidden)!.GetValue(null);
    }

    private static class X
    {
        [DllImport("libX11.so.6")] internal static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] internal static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] internal static extern int XSync(IntPtr display, bool discard);
        [DllImport("libXtst.so.6")] internal static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        [DllImport("libXtst.so.6")] internal static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
    }

    /// <summary>
    /// A virtual game controller in the SDL library MonoGame loaded: buttons and axes are numbered
    /// as SDL's game controller enums (0 A, 11 D-pad up; axes 0-3 sticks, 4-5 triggers, whose
    /// full axis range maps to a pull of 0 to 1).
    /// </summary>
    private sealed class VirtualPad(int index, IntPtr joystick)
    {
        /// <summary>
        /// The handle of the SDL library MonoGame loaded, read from its internal Sdl type's
        /// NativeLibrary field.
        /// </summary>
        private static readonly IntPtr Sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")!.GetField("NativeLibrary")!.GetValue(null)!;

        /// <summary>
        /// Looks up the named export in that library and wraps it as a delegate of type T on every
        /// call.
        /// </summary>
        private static T Function<T>(string name) => Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(Sdl, name));

        internal static VirtualPad Attach()
        {
            // Attaches a virtual joystick with 6 axes, 15 buttons and no hats, then opens it by
            // the index that is returned.
            var index = Function<AttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
            return new VirtualPad(index, Function<Open>("SDL_JoystickOpen")(index));
        }

        /// <summary>
        /// SDL takes the button state as a byte, 1 for pressed and 0 for released.
        /// </summary>
        internal void Button(int button, bool pressed) => Function<SetButton>("SDL_JoystickSetVirtualButton")(joystick, button, (byte)(pressed ? 1 : 0));
        internal void Axis(int axis, short value) => Function<SetAxis>("SDL_JoystickSetVirtualAxis")(joystick, axis, value);

        internal void Detach()
        {
            // Closes the handle opened in Attach before the device is detached.
            Function<Close>("SDL_JoystickClose")(joystick);
            Function<DetachVirtual>("SDL_JoystickDetachVirtual")(index);
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int AttachVirtual(int type, int axes, int buttons, int hats);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr Open(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int SetButton(IntPtr joystick, int button, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int SetAxis(IntPtr joystick, int axis, short value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void Close(IntPtr joystick);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int DetachVirtual(int index);
    }
}
