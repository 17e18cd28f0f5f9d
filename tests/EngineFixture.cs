using System.Collections.Concurrent;
using Lycoris.Core;
using Lycoris.Core.Hooks;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Lycoris.Tests;

/// <summary>
/// Runs one engine for the whole test run on its own thread (the device's thread). Tests hand it
/// work, which runs after a frame is drawn and before it is shown, through a draw hook that the
/// engine registers itself like any [HookRegistrar] class.
/// </summary>
public sealed class EngineFixture : IDisposable
{
    private readonly Thread thread;
    private Engine engine;

    public EngineFixture()
    {
        var started = new TaskCompletionSource();
        thread = new Thread(() =>
        {
            engine = new Engine(started.SetResult);
            engine.Run();
        });
        thread.Start();
        started.Task.Wait(TimeSpan.FromSeconds(60));
    }

    /// <summary>
    /// Runs the function on the engine thread at the end of the next drawn frame.
    /// </summary>
    public T Run<T>(Func<T> function)
    {
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        FrameHook.Work.Enqueue(() =>
        {
            try { result.SetResult(function()); }
            catch (System.Exception e) { result.SetException(e); }
        });
        if (!result.Task.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException();
        return result.Task.Result;
    }

    public void Run(Action action) => Run(() => { action(); return 0; });

    /// <summary>
    /// Lets the engine run the given number of frames.
    /// </summary>
    public void Frames(int count)
    {
        for (var i = 0; i < count; i++) Run(() => { });
    }

    /// <summary>
    /// The colour of the back buffer at (x, y), read after the frame is drawn.
    /// </summary>
    public Microsoft.Xna.Framework.Color Pixel(int x, int y) => Run(() =>
    {
        var device = Engine.Graphics.Device;
        var pixels = new Microsoft.Xna.Framework.Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
        device.GetBackBufferData(pixels);
        return pixels[y * device.PresentationParameters.BackBufferWidth + x];
    });

    public void Dispose()
    {
        Run(() => engine.Exit());
        thread.Join(TimeSpan.FromSeconds(30));
    }
}

[HookRegistrar(nameof(Register))]
internal class FrameHook : IDrawEngineHook
{
    internal static readonly ConcurrentQueue<Action> Work = new();

    public static void Register(IEngineHooks hooks) => hooks.AddHook(new FrameHook(), HookStep.PostProcess);

    public void OnDraw(HookStep hookStep, IRenderSpan renderSpan)
    {
        // One piece of work a frame, so work that waits for frames sees them pass.
        if (Work.TryDequeue(out var work)) work();
    }
}

[CollectionDefinition("Engine")]
public class EngineCollection : ICollectionFixture<EngineFixture>
{
}
