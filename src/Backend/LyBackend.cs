using System.Reflection;
using Lycoris.Backend.Props;
using Lycoris.Backend.Reflections;
using Lycoris.Core;
using Lycoris.Util;

namespace Lycoris.Backend;

/// <summary>
/// Entry points of the render back end over MonoGame: pushing render state and reaching the
/// MonoGame assembly.
/// </summary>
public static class LyBackend
{
    private static readonly StaticMethod BlockOnUIThread =
        Methods.FindStatic(Dependencies.MonoGame.Type("Microsoft.Xna.Framework.Threading"), "BlockOnUIThread");

    public static Platform.Compatibilities Compatibilities { get; } = new();

    /// <summary>
    /// Pushes the props to the device. With <paramref name="reset"/> the set is emptied afterwards,
    /// so the next draw starts from the default state.
    /// </summary>
    public static void ApplyGLProps(GLPropSet props, bool reset)
    {
        props.Apply(Engine.Graphics.Device);
        if (reset)
            props.Clear();
    }

    /// <summary>
    /// Runs GL work on MonoGame's main thread: at once when called there, otherwise queued there
    /// while the caller waits.
    /// </summary>
    internal static void RunOnMainThread(Action action) => BlockOnUIThread.Invoke(action);

    public static class Dependencies
    {
        public static Assembly MonoGame => LycorisDeps.MonoGame;
    }
}
