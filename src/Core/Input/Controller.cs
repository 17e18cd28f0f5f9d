/*
 * Static gamepad queries. Each call builds a new ControllerCapture, which reads the pad's state
 * once, so separate calls can see different input, while Capture hands a single snapshot to a
 * callback.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

public static class Controller
{
    public static bool IsPressed(ControllerButton button, int? playerNumber = null)
    {
        if (playerNumber is { } number)
            return ControllerCapture.Of(number).IsPressed(button);

        // With no player given, this is true as soon as any pad slot reports the button.
        for (var i = 0; i < GamePad.MaximumGamePadCount; i++)
            if (ControllerCapture.Of(i).IsPressed(button))
                return true;

        return false;
    }

    public static float ValueOf(ControllerButton button, int playerNumber) => ControllerCapture.Of(playerNumber).ValueOf(button);

    public static bool IsPressedByAll(ControllerButton button)
    {
        // Every slot up to the maximum count must report the button, whether or not a pad is
        // connected there.
        for (var i = 0; i < GamePad.MaximumGamePadCount; i++)
            if (!ControllerCapture.Of(i).IsPressed(button))
                return false;
        
        return true;
    }

    public static void Capture(int playerNumber, Action<ControllerCapture> block)
    {
        var capture = ControllerCapture.Of(playerNumber);
        block.Invoke(capture);
    }
}
