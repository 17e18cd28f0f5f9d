namespace Lycoris.Backend;

/// <summary>
/// Work the engine runs on the main thread once per update.
/// </summary>
public interface IMainThreadHook
{
    void Update();
}
