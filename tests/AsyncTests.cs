/*
 * Tests the engine's async task layer, where an AsyncResultResolver decides whether, in which
 * phase and within what limit a submitted task is resolved. The engine tests watch completion from
 * component updates. The others drive a standalone AsyncTaskManager by calling Update and Draw
 * themselves. The order of subscribers, callbacks and finalizers is checked, as are faults
 * surfacing on the main thread.
 */
using Lycoris.Core;
using Lycoris.Core.Async;
using Lycoris.Core.Object;
using Xunit;

namespace Lycoris.Tests;

/// <summary>
/// Shares the Engine collection, so xUnit runs these tests one at a time with the other engine
/// tests.
/// </summary>
[Collection("Engine")]
public class AsyncTests(EngineFixture fixture)
{
    /// <summary>
    /// Takes one reading per watcher: at the first Update after Task is set, ??= stores whether the
    /// task had completed, and later updates leave that answer.
    /// </summary>
    private class Watcher : Component
    {
        internal LimitedTask Task;
        internal bool? CompletedAtUpdate;

        protected internal override void Update()
        {
            if (Task != null) CompletedAtUpdate ??= Task.GenericTask.IsCompleted;
        }
    }

    [Fact]
    public void ResultsResolveBeforeTheNextUpdateAsTheResolverSays()
    {
        // All four watchers sit on one object, so their updates run in the same frames and one
        // Destroy removes them all.
        var (resolved, unresolved, forced, chained) = fixture.Run(() =>
        {
            var o = GameObject.Create<GameObject>();
            return (o.AddComponent<Watcher>(), o.AddComponent<Watcher>(), o.AddComponent<Watcher>(), o.AddComponent<Watcher>());
        });
        fixture.Frames(2);
        var gate = new ManualResetEventSlim();
        fixture.Run(() =>
        {
            // resolved sleeps 100 ms, but its BeforeNextUpdate resolver has it done by the next
            // update; unresolved has no resolver and waits on a gate that opens only after that
            // update.
            resolved.Task = Engine.TaskManager.Submit(() => { Thread.Sleep(100); return 1; }, AsyncResultResolver.BeforeNextUpdate);
            unresolved.Task = Engine.TaskManager.Submit(() => gate.Wait());
            forced.Task = Engine.TaskManager.Submit(new Task(() => { }));
            // ResolveNext asks for this already submitted task to be resolved by the next update.
            forced.Task.ResolveNext();
            // The first part takes 300 ms, but the BeforeNextUpdate given to Then still has the
            // chained task done by the next update.
            chained.Task = Engine.TaskManager.SubmitSubscribable(() => { Thread.Sleep(300); return 1; })
                .Then(AsyncResultResolver.BeforeNextUpdate, value => value + 1);
        });
        // One frame runs the first update with the tasks set; opening the gate only afterwards
        // keeps unresolved false and lets that task end.
        fixture.Frames(1);
        gate.Set();

        Assert.Equal((true, false, true, true), fixture.Run(() =>
            (resolved.CompletedAtUpdate, unresolved.CompletedAtUpdate, forced.CompletedAtUpdate, chained.CompletedAtUpdate)));
        Assert.Equal(1, ((LimitedTask<int>)resolved.Task).Get());
        fixture.Run(() => GameObject.Destroy(resolved.GameObject));
    }

    [Fact]
    public void SubscribersCallbacksAndFinalizersRunInOrder()
    {
        var gate = new ManualResetEventSlim();
        var calls = new List<string>();
        var task = Engine.TaskManager.SubmitSubscribable(() => { gate.Wait(); return 20; }, AsyncResultResolver.None,
            value => calls.Add($"callback {value}"));
        task.Subscribe(value => calls.Add($"subscriber {value}")).Subscribe(() => calls.Add("plain subscriber"))
            .AddFinalizer(() => calls.Add("finalizer"));
        var once = task.ToOnce();
        var doubled = task.Then(value => value * 2);
        Assert.False(once.IsPresent);
        // The gate opens on a continuation 50 ms later, so IsPresent is read while the task is
        // still blocked.
        _ = Task.Delay(50).ContinueWith(_ => gate.Set());

        Assert.Equal(20, once.Get());
        Assert.Equal(40, doubled.Get());
        // Waiting on the underlying task means calls is read only after the task itself has
        // finished.
        task.GenericTask.Wait();
        Assert.Equal(["subscriber 20", "plain subscriber", "callback 20", "finalizer"], calls);

        var failGate = new ManualResetEventSlim();
        // Wait returns true once the gate is set, so the body throws; it returns 0 only if five
        // seconds pass first.
        var failing = new SubscribableTask<int>(() => failGate.Wait(5000) ? throw new InvalidOperationException() : 0, AsyncResultResolver.None);
        var finalized = false;
        failing.AddFinalizer(() => finalized = true);
        failGate.Set();
        Assert.ThrowsAny<Exception>(() => failing.Get());
        Assert.True(finalized);
    }

    [Fact]
    public void ResolversPickThePhaseAndLimitOfResolution()
    {
        var manager = new AsyncTaskManager();
        var ran = new List<string>();
        LimitedTask Submit(string name, AsyncResultResolver resolver) => ((IAsyncTaskManager)manager).Submit(new Task(() => ran.Add(name)), resolver);
        Submit("update", AsyncResultResolver.BeforeNextUpdate);
        Submit("draw", AsyncResultResolver.BeforeNextDraw);
        Submit("any", AsyncResultResolver.BeforeAny);
        Submit("never", AsyncResultResolver.Never);
        Submit("none", AsyncResultResolver.None);
        // StepCount(2) lets two update steps go by, so the body runs at the third Update, with a
        // Draw in between.
        Submit("third update", new AsyncResultResolver(AsyncCompletionStep.BeforeUpdate, new IAsyncResultResolverLimit.StepCount(2)));
        Submit("late", new AsyncResultResolver(AsyncCompletionStep.Any, new IAsyncResultResolverLimit.Timeout(3_600_000)));

        manager.Draw();
        Assert.Equal(["draw", "any"], ran);
        manager.Update();
        manager.Update();
        Assert.Equal(["draw", "any", "update"], ran);
        manager.Draw();
        manager.Update();
        Assert.Equal(["draw", "any", "update", "third update"], ran);
    }

    [Fact]
    public void FaultedTaskRethrowsOnTheMainThread()
    {
        var manager = new AsyncTaskManager();
        ((IAsyncTaskManager)manager).Submit(Task.FromException(new InvalidOperationException("core-task-fault")));

        // The fault surfaces from Update wrapped in an AggregateException; the second Update
        // returns normally, so each fault is raised once.
        var error = Assert.Throws<AggregateException>(manager.Update);
        Assert.Equal("core-task-fault", error.InnerException!.Message);
        manager.Update();
    }
}
