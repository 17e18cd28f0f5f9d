/*
 * Checks that hook registrars declared by attribute are found, run in their order and receive
 * every hook kind before and after each engine step. Each registrar adds a Hook that writes
 * entries such as "a.init<" into the static Log. The test reads the initialization entries first,
 * then runs six frames, stops recording and matches hook "a"'s entries against a per-frame
 * pattern.
 */
using System.Text.RegularExpressions;
using Lycoris.Core;
using Lycoris.Core.Hooks;
using Lycoris.Graphics.Rendering;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class HooksTests(EngineFixture fixture)
{
    /// <summary>
    /// Shared by both registrars' hooks and the test; entries are the hook name, the kind, then
    /// "&lt;" for PreProcess or "&gt;" for any other step.
    /// </summary>
    private static readonly List<string> Log = [];
    /// <summary>
    /// Turned off once the frame entries are read, so later frames stop growing Log.
    /// </summary>
    private static bool recording = true;

    private class Hook(string name) : IInitializationEngineHook, IUpdateEngineHook, IFixedUpdateEngineHook, IDrawEngineHook
    {
        private void Add(string kind, HookStep step)
        {
            if (recording) Log.Add($"{name}.{kind}{(step == HookStep.PreProcess ? "<" : ">")}");
        }

        public void OnInitialization(HookStep hookStep) => Add("init", hookStep);
        /// <summary>
        /// Logs "stale" instead of "update" if the time passed in differs from Engine.Time, which
        /// would break the frame pattern.
        /// </summary>
        public void OnUpdate(HookStep hookStep, DeltaTime deltaTime) => Add(deltaTime == Engine.Time ? "update" : "stale", hookStep);
        public void OnFixedUpdate(HookStep hookStep, DeltaTime deltaTime) => Add("fixed", hookStep);
        public void OnDraw(HookStep hookStep, IRenderSpan renderSpan) => Add("draw", hookStep);
    }

    /// <summary>Registers first (higher order), through a static method.</summary>
    [HookRegistrar(10, nameof(Register))]
    private static class FirstRegistrar
    {
        public static void Register(IEngineHooks hooks)
        {
            var hook = new Hook("a");
            hooks.AddHook((IInitializationEngineHook)hook, HookStep.PreProcess | HookStep.PostProcess);
            hooks.AddHook((IUpdateEngineHook)hook, HookStep.PreProcess | HookStep.PostProcess);
            hooks.AddHook((IFixedUpdateEngineHook)hook, HookStep.PreProcess | HookStep.PostProcess);
            // The per-frame pattern allows one "draw>" from this hook, so adding the same
            // PostProcess draw hook twice must not double the call.
            hooks.AddHook((IDrawEngineHook)hook, HookStep.PreProcess);
            hooks.AddHook((IDrawEngineHook)hook, HookStep.PostProcess);
            hooks.AddHook((IDrawEngineHook)hook, HookStep.PostProcess);
        }
    }

    /// <summary>Registers second, through an instance method.</summary>
    [HookRegistrar(5, nameof(Register))]
    private class SecondRegistrar
    {
        public void Register(IEngineHooks hooks)
        {
            var hook = new Hook("b");
            hooks.AddHook((IInitializationEngineHook)hook, HookStep.PreProcess | HookStep.PostProcess);
            hooks.AddHook((IDrawEngineHook)hook, HookStep.PostProcess);
        }
    }

    [Fact]
    public void RegistrarsAreFoundAndEveryHookKindRunsPreAndPost()
    {
        var init = fixture.Run(() =>
        {
            // The init entries lead the log, so TakeWhile keeps just them; clearing leaves only
            // frame entries for what follows.
            var log = Log.TakeWhile(l => l.Contains("init")).ToList();
            Log.Clear();
            return log;
        });
        fixture.Frames(6);
        var frames = fixture.Run(() =>
        {
            recording = false;
            // Keeps hook "a" only and drops its "a." prefix, so tokens read like "update<".
            return string.Join(" ", Log.Where(l => l.StartsWith("a.")).Select(l => l[2..]));
        });

        Assert.Equal(["a.init<", "b.init<", "a.init>", "b.init>"], init);
        // The trailing space ends every token with a space. Each frame is one or more update
        // pairs, each wrapping any number of fixed pairs, then one draw pair.
        Assert.Matches(new Regex(@"^((update< (fixed< fixed> )*update> )+draw< draw> )+$"), frames + " ");
        Assert.Contains("fixed<", frames);
        // Hook "b" registered only PostProcess draw.
        Assert.Contains("b.draw>", fixture.Run(() => Log.ToList()));
    }
}
