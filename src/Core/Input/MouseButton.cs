/*
 * Mouse buttons, including the two extra X buttons.
 */
namespace Lycoris.Core.Input;

public enum MouseButton
{

    Left,
    Right,
    Middle,
    XButton1,
    XButton2
}
