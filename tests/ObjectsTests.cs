/*
 * Runs game objects and components through the engine's frame loop and checks the callbacks they
 * receive. Recorder components and Actor objects write to a shared static log; the tests then
 * filter that log by object name and compare the order of calls. Each test builds its objects
 * inside fixture.Run, advances frames with fixture.Frames, and destroys what it made so later
 * tests in the shared "Engine" collection start from a clean scene. Tests that read the log clear
 * it first.
 */
using Lycoris.Core;
using Lycoris.Core.Exception;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class ObjectsTests(EngineFixture fixture)
{
    /// <summary>
    /// Shared by every test in the class. Component callbacks are logged as "name.Callback" and
    /// object callbacks as "name:Callback", which is what Entries filters on.
    /// </summary>
    private static readonly List<string> Log = [];
    /// <summary>
    /// Holds the Engine.Time object seen at each component Update; the disable/enable test compares
    /// these by reference.
    /// </summary>
    private static readonly List<(string Name, DeltaTime Time)> UpdateTimes = [];

    /// <summary>
    /// Logs every component callback under its object's current name, so an object renamed before
    /// its first frame logs under the new name.
    /// </summary>
    private class Recorder : Component
    {
        protected internal override void Awake() => Log.Add($"{GameObject.Name}.Awake");
        protected internal override void Start() => Log.Add($"{GameObject.Name}.Start");
        protected internal override void Update()
        {
            Log.Add($"{GameObject.Name}.Update");
            UpdateTimes.Add((GameObject.Name, Engine.Time));
        }
        protected internal override void FixedUpdate() => Log.Add($"{GameObject.Name}.FixedUpdate");
        protected internal override void OnEnable() => Log.Add($"{GameObject.Name}.OnEnable");
        protected internal override void OnDisable() => Log.Add($"{GameObject.Name}.OnDisable");
        protected internal override void OnDestroy() => Log.Add($"{GameObject.Name}.OnDestroy");
    }

    /// <summary>
    /// Fails in both update passes; the error test checks that the exception text reaches
    /// Console.Error and that other components keep running.
    /// </summary>
    private class Thrower : Component
    {
        protected internal override void Update() => throw new InvalidOperationException("core-update-fault");
        protected internal override void FixedUpdate() => throw new InvalidOperationException("core-fixed-fault");
    }

#pragma warning disable CS0649, CS0169 // [AutoAttached] fields are filled by reflection
    /// <summary>
    /// Gets a Recorder filled into its field at creation, so one Actor logs both "name:" object
    /// callbacks and "name." component callbacks.
    /// </summary>
    private class Actor : GameObject
    {
        [AutoAttached] public Recorder Recorder;
        public override void Initialize() => Log.Add($"{Name}:Initialize");
        public override void OnEnable() => Log.Add($"{Name}:OnEnable");
        public override void Update() => Log.Add($"{Name}:Update");
        public override void OnDisable() => Log.Add($"{Name}:OnDisable");
        public override void OnDestroy() => Log.Add($"{Name}:OnDestroy");
    }

    /// <summary>
    /// Both fields are filled even though one is private; the Actor field gets a child object whose
    /// Parent is the holder.
    /// </summary>
    private class Holder : GameObject
    {
        [AutoAttached] private Recorder recorder;
        [AutoAttached] internal Actor Child;
        public Recorder Recorder => recorder;
    }

    /// <summary>
    /// Create&lt;BadHolder&gt; is expected to throw, because a string field can't be auto-attached.
    /// </summary>
    private class BadHolder : GameObject
    {
        [AutoAttached] private string text;
    }
#pragma warning restore CS0649, CS0169

    /// <summary>
    /// Renames after Create; the lifecycle expectations show that Initialize is still logged under
    /// the new name.
    /// </summary>
    private static Actor CreateActor(string name)
    {
        var actor = GameObject.Create<Actor>();
        actor.Name = name;
        return actor;
    }

    /// <summary>Log entries of one object, with runs of updates folded into one "run" entry.</summary>
    private static List<string> Calls(string name) => Entries(name).Aggregate(new List<string>(), (calls, call) =>
    {
        // FixedUpdate also ends in "Update", so both update passes fold into "run".
        var entry = call.EndsWith("Update") ? "run" : call;
        // A "run" is added only when the previous entry is not already "run"; for example [Start,
        // Update, FixedUpdate, Update, OnDisable] becomes [Start, run, OnDisable].
        if (calls.LastOrDefault() != entry || entry != "run") calls.Add(entry);
        return calls;
    });

    /// <summary>
    /// Matching the name plus a separator keeps "life" from picking up other objects whose names
    /// only begin with "life".
    /// </summary>
    private static List<string> Entries(string name) => Log.Where(l => l.StartsWith(name + ".") || l.StartsWith(name + ":")).ToList();

    [Fact]
    public void LifecycleCallsArriveInTheDocumentedOrder()
    {
        fixture.Run(Log.Clear);
        var (actor, child, holder) = fixture.Run(() =>
        {
            var a = CreateActor("life");
            var h = GameObject.Create<Holder>();
            // The auto-attached child is named before any frame runs, so its whole lifecycle is
            // logged as "auto".
            h.Child.Name = "auto";
            var c = a.Instantiate<Actor>();
            c.Name = "made";
            return (a, c, h);
        });
        fixture.Frames(4);
        fixture.Run(() => GameObject.Disable(actor));
        fixture.Frames(2);
        fixture.Run(() => GameObject.Enable(actor));
        fixture.Frames(2);
        fixture.Run(() => GameObject.Destroy(child));
        fixture.Frames(2);
        // Four frames after the destroy call, the child is no longer listed under its parent.
        Assert.DoesNotContain(child, actor.GetChildren());
        fixture.Run(() => GameObject.Destroy(actor));
        fixture.Run(() => GameObject.Destroy(holder));
        fixture.Frames(2);

        var log = fixture.Run(() => Entries("life"));
        // Within a frame the object's Update is logged before FixedUpdate.
        Assert.True(log.IndexOf("life.Update") < log.IndexOf("life.FixedUpdate"));
        // Components lead on the way in (Awake and OnEnable before the object's OnEnable) and also
        // on the way out (their OnDisable and OnDestroy come before the object's own).
        List<string> Expected(string n) => [
            $"{n}:Initialize", $"{n}.Awake", $"{n}.OnEnable", $"{n}:OnEnable", $"{n}.Start", "run",
            $"{n}.OnDisable", $"{n}:OnDisable", $"{n}.OnEnable", $"{n}:OnEnable", "run",
            $"{n}.OnDisable", $"{n}.OnDestroy", $"{n}:OnDisable", $"{n}:OnDestroy"
        ];
        Assert.Equal(Expected("life"), fixture.Run(() => Calls("life")));
        Assert.Equal(Expected("made"), fixture.Run(() => Calls("made")));
        // Indices 6 to 10 are the disable/enable cycle. The holder is never disabled, so its child
        // skips those entries and its two runs fold into one.
        Assert.Equal(Expected("auto").Where((_, i) => i is < 6 or > 10), fixture.Run(() => Calls("auto")));
        Assert.Equal(State.Destroyed, actor.State);
    }

    /// <summary>
    /// Seen is 0 when Find returns nothing; otherwise it is the number of Finders in FindAll.
    /// </summary>
    private class Finder : GameObject
    {
        internal int Seen;
        public override void Update() => Seen = Engine.Objects.Find<Finder>() == null ? 0 : Engine.Objects.FindAll().OfType<Finder>().Count();
    }

    [Fact]
    public void FindSeesEveryRootFromInsideAnUpdate()
    {
        var finders = fixture.Run(() => new[] { GameObject.Create<Finder>(), GameObject.Create<Finder>() });
        fixture.Frames(2);

        // Both report 2, so each finder sees the other whether it is updated before or after it.
        Assert.Equal([2, 2], fixture.Run(() => finders.Select(f => f.Seen).ToArray()));
        fixture.Run(() => Array.ForEach(finders, GameObject.Destroy));
    }

    [Fact]
    public void ThrowingComponentIsLoggedAndTheOthersStillRun()
    {
        fixture.Run(Log.Clear);
        var errors = new StringWriter();
        // The real stream is kept so the finally block can restore it even if an assertion or
        // frame fails.
        var standardError = Console.Error;
        // The synchronized wrapper serializes writes to the StringWriter, which may come from the
        // engine's thread.
        Console.SetError(TextWriter.Synchronized(errors));
        try
        {
            var actor = fixture.Run(() =>
            {
                var a = CreateActor("faulty");
                a.AddComponent<Thrower>();
                a.AddComponent<Recorder>();
                return a;
            });
            fixture.Frames(4);
            fixture.Run(() => GameObject.Destroy(actor));
            fixture.Frames(1);
        }
        finally
        {
            Console.SetError(standardError);
        }

        var log = fixture.Run(() => Entries("faulty"));
        Assert.Contains("core-update-fault", errors.ToString());
        Assert.Contains("core-fixed-fault", errors.ToString());
        // The actor has two Recorders, its auto-attached one and the added one, so each object
        // Update should come with two component updates even though Thrower fails every frame.
        Assert.Equal(log.Count(l => l == "faulty.Update"), 2 * log.Count(l => l == "faulty:Update"));
        Assert.Contains("faulty.FixedUpdate", log);
    }

    [Fact]
    public void ComponentsAreAddedFoundAndRemoved()
    {
        fixture.Run(Log.Clear);
        var holder = fixture.Run(() =>
        {
            var h = GameObject.Create<Holder>();
            h.Name = "holder";
            h.Child.Name = "child";
            return h;
        });
        fixture.Frames(2);
        // The AddComponent call and the log reads happen in one Run, so the last three entries are
        // the late recorder's Awake, OnEnable and Start, all called inside AddComponent. The
        // auto-attached recorder had already started, which makes two Starts.
        var (late, starts, added) = fixture.Run(() => (holder.AddComponent<Recorder>(), Log.Count(l => l == "holder.Start"), Log.TakeLast(3).ToList()));

        Assert.Equal(2, starts);
        Assert.Equal(["holder.Awake", "holder.OnEnable", "holder.Start"], added);
        Assert.True(late.Flags.HasFlag(ComponentFlags.LateCreated));
        Assert.Same(holder, holder.Child.Parent);
        Assert.Same(holder.Transform, holder.Child.Transform.Parent);
        Assert.Same(holder.Recorder, holder.FindComponent<Recorder>());
        Assert.Equal(new[] { holder.Recorder, late }, holder.FindComponents<Recorder>());
        // Own components come first in attachment order, then the child's.
        Assert.Equal(new[] { holder.Recorder, late, holder.Child.Recorder }, holder.FindComponentsInChildren<Recorder>());
        Assert.Same(holder.Child.Recorder, holder.Child.FindComponentInChildren<Recorder>());

        // A component that already belongs to one object can't be added to another.
        Assert.Throws<IllegalStateException>(() => holder.Child.AddComponent(late));
        var removal = fixture.Run(() =>
        {
            // Removal calls OnDisable and then OnDestroy before it returns, so both entries are in
            // the log within the same Run.
            holder.RemoveComponent(late);
            return Log.TakeLast(2).ToList();
        });
        Assert.Equal(["holder.OnDisable", "holder.OnDestroy"], removal);
        Assert.DoesNotContain(late, holder.Components);
        Assert.Equal(State.Destroyed, late.State);
        // A destroyed component is refused with a different exception than one attached elsewhere.
        Assert.Throws<ComponentException>(() => holder.AddComponent(late));
        Assert.NotNull(fixture.Run(() => Record.Exception(() => GameObject.Create<BadHolder>())));

        fixture.Run(() => GameObject.Destroy(holder));
        fixture.Frames(1);
        // Destroying the holder also destroys its auto-attached child.
        Assert.Equal(State.Destroyed, holder.Child.State);
    }

    [Fact]
    public void DisablingAParentStopsAndDisablesItsChildren()
    {
        fixture.Run(Log.Clear);
        var parent = fixture.Run(() =>
        {
            var p = CreateActor("parent");
            p.Instantiate<Actor>().Name = "kid";
            return p;
        });
        fixture.Frames(2);
        fixture.Run(() => GameObject.Disable(parent));
        fixture.Frames(1);
        // Counted one frame after the disable; the next two frames must not add kid updates.
        var kidUpdates = fixture.Run(() => Log.Count(l => l == "kid.Update"));
        fixture.Frames(2);

        var log = fixture.Run(() => Log.ToList());
        Assert.Equal(kidUpdates, log.Count(l => l == "kid.Update"));
        Assert.Contains("kid.OnDisable", log);
        Assert.Contains("kid:OnDisable", log);

        UpdateTimes.Clear();
        // Three toggles in one call leave the parent enabled.
        fixture.Run(() =>
        {
            GameObject.Enable(parent);
            GameObject.Disable(parent);
            GameObject.Enable(parent);
        });
        fixture.Frames(3);
        var times = fixture.Run(() => UpdateTimes.Where(u => u.Name == "kid").Select(u => u.Time).ToList());
        log = fixture.Run(() => Log.ToList());
        // After the last OnDisable the kid gets an OnEnable again.
        Assert.Contains("kid.OnEnable", log.Skip(log.LastIndexOf("kid.OnDisable")));
        Assert.NotEmpty(times);
        // Each recorded Time object should appear once, meaning the kid was not updated twice
        // while Engine.Time held the same object, as a second queue entry from the toggles would
        // cause.
        Assert.Equal(times.Count, times.Distinct(ReferenceEqualityComparer.Instance).Count());

        // Disabling the child of a disabled parent calls nothing again, and the parent, destroyed
        // once it has left the update queue, is destroyed with its child.
        fixture.Run(() => GameObject.Disable(parent));
        fixture.Frames(1);
        var disables = fixture.Run(() => Log.Count(l => l == "kid.OnDisable"));
        fixture.Run(() => GameObject.Disable(parent.GetChildren().Single()));
        // The kid is already disabled through its parent, so its OnDisable count stays the same.
        Assert.Equal(disables, fixture.Run(() => Log.Count(l => l == "kid.OnDisable")));
        fixture.Run(() => GameObject.Destroy(parent));
        fixture.Frames(1);
        Assert.Equal(State.Destroyed, parent.State);
        Assert.Contains("kid.OnDestroy", fixture.Run(() => Log.ToList()));
    }

    /// <summary>
    /// Enables another object from inside the fixed-update pass once Sleeper is set.
    /// </summary>
    private class Waker : Component
    {
        internal GameObject Sleeper;
        protected internal override void FixedUpdate()
        {
            if (Sleeper != null) GameObject.Enable(Sleeper);
        }
    }

    [Fact]
    public void AFixedUpdateMayEnableAnotherRoot()
    {
        var (sleeper, waker) = fixture.Run(() => (CreateActor("sleeper"), CreateActor("waker").AddComponent<Waker>()));
        fixture.Frames(2);
        fixture.Run(() => GameObject.Disable(sleeper));
        fixture.Frames(1);
        fixture.Run(() =>
        {
            waker.Sleeper = sleeper;
            // FixedUpdate is called directly, so the enable takes effect within that one pass and
            // the sleeper is Active right after it.
            Engine.Objects.FixedUpdate();
        });
        Assert.Equal(State.Active, sleeper.State);
        fixture.Run(() => Array.ForEach([sleeper, waker.GameObject], GameObject.Destroy));
    }

    [Fact]
    public void MetricsCountCreationsUpdatesDisablesAndDestructions()
    {
        var metrics = fixture.Run(() => Engine.Objects.Metrics);
        var (created, recently, updatedBefore) = fixture.Run(() =>
        {
            var before = (metrics.CreatedTotalCount, metrics.UpdatedRecentlyCount);
            var root = CreateActor("counted");
            root.Instantiate<Actor>();
            root.Instantiate<Actor>();
            // The root and two children make 3 creations. CreatedRecentlyCount is 3 only if
            // nothing else was created since the last frame.
            return (metrics.CreatedTotalCount - before.CreatedTotalCount, metrics.CreatedRecentlyCount, before.UpdatedRecentlyCount);
        });
        Assert.Equal(3ul, created);
        Assert.Equal(3u, recently);

        fixture.Frames(2);
        var root = fixture.Run(() => Engine.Objects.FindAll<Actor>().Single(a => a.Name == "counted"));
        // The recent-creation count is back to 0 after frames run.
        Assert.Equal(0u, fixture.Run(() => metrics.CreatedRecentlyCount));
        // The three new actors add 3 to the recent-update count.
        Assert.Equal(updatedBefore + 3, fixture.Run(() => metrics.UpdatedRecentlyCount));

        var inactive = fixture.Run(() =>
        {
            GameObject.Disable(root);
            // Read right after the disable call; it rises by exactly 1 only after frames, so the
            // disable is counted when it is processed, once for the root.
            return metrics.SetInactiveTotalCount;
        });
        fixture.Frames(2);
        Assert.Equal(inactive + 1, fixture.Run(() => metrics.SetInactiveTotalCount));
        fixture.Run(() => GameObject.Enable(root));
        fixture.Frames(1);
        // A destroyed child counts alone; a destroyed root counts with the child it still has.
        foreach (var (destroy, count) in new[] { (root.GetChildren().First(), 1ul), (root, 2ul) })
        {
            var destroyed = fixture.Run(() =>
            {
                GameObject.Destroy(destroy);
                return metrics.DestroyedTotalCount;
            });
            fixture.Frames(1);
            Assert.Equal(destroyed + count, fixture.Run(() => metrics.DestroyedTotalCount));
        }
    }
}
