/*
 * Controller inputs treated as buttons: d-pad, triggers, bumpers, face buttons, menu buttons and
 * stick clicks, plus each stick direction as its own entry.
 */
namespace Lycoris.Core.Input;

public enum ControllerButton
{
    DPadUp,
    DPadDown,
    DPadLeft,
    DPadRight,
    LTrigger,
    RTrigger,
    LBumper,
    RBumper,
    X,
    Y,
    A,
    B,
    Start,
    Select,
    LStickButton,
    RStickButton,
    LeftStickUp,
    LeftStickDown,
    LeftStickLeft,
    LeftStickRight,
    RightStickUp,
    RightStickDown,
    RightStickLeft,
    RightStickRight
}
