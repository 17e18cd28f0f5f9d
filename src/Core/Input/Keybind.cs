/*
 * Runs an action when any of its key combinations is fully held. Trigger is polled: it fires once
 * per hold unless AllowRetrigger is set, and resets as soon as no combination is held.
 */
using Microsoft.Xna.Framework.Input;

namespace Lycoris.Core.Input;

public class Keybind(Action action, params HashSet<KeyboardInput>[] keys) : IKeybind
{
    public readonly Action Action = action;
    public readonly HashSet<KeyboardInput>[] Keys = keys;

    public bool AllowRetrigger { get; set; }

    private bool triggered;

    /// <summary>
    /// Both factories build a single combination from all the given keys, through the KeyboardInput
    /// constructor, with an empty action.
    /// </summary>
    public static Keybind Of(params KeyboardInput[] keys) => new(() => { }, keys);
    public static Keybind Of(params Keys[] keys) => new(() => { }, keys.Select(k => new KeyboardInput(k)).ToArray());

    public Keybind(Action action, params KeyboardInput[] keys) : this(action, keys.ToHashSet()) { }

    public bool Trigger()
    {
        if (!Keys.Any(combo => combo.All(c => c.IsPressed)))
        {
            triggered = false;
            return false;
        }

        if (triggered && !AllowRetrigger) return false;

        Action();
        triggered = true;
        return true;
    }
}
