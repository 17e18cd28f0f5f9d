namespace Lycoris.Core.Input;

/// <summary>
/// Represents a key sequence.
/// Key sequences are a group of keys that must be pressed in order.
/// This class detects key sequences and emits a signal whenever a sequence was pressed.
/// The sequence must be completed within a certain time frame, which can be set by the user.
/// </summary>
public class KeybindSequence : IKeybind
{
  private KeyboardInput[] keys;
  private Action action;
  private float threshold;
  private int index;
  
  private readonly bool[] states;
  private DateTime lastUpdateTime;

  /// <summary>
  /// Threshold is in seconds and bounds the gap between calls that see progress. With an empty key
  /// array every call fires the action.
  /// </summary>
  public KeybindSequence(KeyboardInput[] keys, Action action, float threshold = 0.2f)
  {
    this.keys = keys;
    this.action = action;
    this.threshold = threshold;

    states = new bool[this.keys.Length];
    lastUpdateTime = DateTime.MinValue;
  }

  public KeybindSequence(Action action, params KeyboardInput[] keys) : this(keys, action, 0.2f) {}

  /// <summary>
  /// Emit a signal whenever a sequence is completed.
  /// </summary>
  public bool Trigger()
  {
    bool DoTrigger()
    {
      action();
      index = 0;

      // This duration (2000 years) is enough time before the sequence is triggered again.
      lastUpdateTime = DateTime.MinValue;

      return true;
    }

    if (keys.Length == 0)
      return DoTrigger();
    
    var elapsed = (float) DateTime.Now.Subtract(lastUpdateTime).TotalSeconds;

    if (elapsed > threshold)
    {
      // Time has passed and we should reset the sequence
      Array.Clear(states);
      index = 0;
    }

    var pressedKeys = Keyboard.Current();

    if (pressedKeys.Contains(keys[index]))
    {
      lastUpdateTime = DateTime.Now;

      // Right after a reset, elapsed is huge, so a key only counts if it is still held on a later
      // call within the threshold.
      if (elapsed < threshold)
      {
        // This is a valid sequence, so we mark it as `pressed`
        states[index] = true;
      }
      
      return false;
    }

    // The counted key has been released, so move on and check the next key in this same call.
    if (states[index])
    {
      ++index;

      if (index < keys.Length) // Continue the sequence
        return Trigger();

      return DoTrigger(); // Activate the sequence
    }
    
    if (pressedKeys.Count == 0)
      return false; // No keys are pressed
    
    // Invalid sequence key, reset states
    lastUpdateTime = DateTime.MinValue;

    return false;
  }
}
