using System.Collections.Concurrent;

namespace Lycoris.Backend;

/// <summary>
/// Runs actions queued from any thread on the main thread, at the next Update.
/// </summary>
public class MainThreadHook : IMainThreadHook
{
    private readonly ConcurrentQueue<Action> actions = new();

    public void Enqueue(Action action) => actions.Enqueue(action);

    /// <summary>
    /// Runs the actions queued before this call; one queued while they run waits for the next
    /// Update.
    /// </summary>
    public virtual void Update()
    {
        for (var count = actions.Count; count > 0 && actions.TryDequeue(out var action); count--)
            action();
    }
}
