using Lycoris.Backend.Reflections;
using Lycoris.Core.Hooks;

namespace Lycoris.Core.Object;

/// <summary>
/// Owns the scene's objects and runs their lifecycle each frame. Creations are queued and activated
/// at the next Update, and Destroy only marks an object for removal.
/// </summary>
public class Objects
{
    /// <summary>
    /// Set by the constructor, so it refers to the most recently constructed Objects.
    /// </summary>
    internal static Objects Instance = null!;

    internal GameObjectFactory Factory { get; set; } = GameObjectFactory.New();
    internal bool DisableObjectCreation { get; set; } = false;

    public IReadOnlyList<GameObject> Global => globalObjects;
    private readonly List<GameObject> globalObjects = [];
    private readonly HashSet<GameObject> deletions = [];

    /// <summary>
    /// Objects created since the last Update. They are swapped out at the start of Update, so
    /// creating objects during initialization defers them to the following Update.
    /// </summary>
    private Queue<GameObject> creations = [];
    /// <summary>
    /// Root objects to visit in the next Update. Each pass drains it and re-enqueues only the
    /// survivors.
    /// </summary>
    private Queue<GameObject> gameObjects = [];

    public ObjectMetrics Metrics { get; } = new();

    internal readonly Dictionary<Type, ObjectMetadata> Metadata = [];

    internal Objects() => Instance = this;

    internal event GameObjectHook OnObjectCreated;
    internal event GameObjectHook OnObjectInitialized;
    internal event GameObjectHook OnObjectEnabled;
    internal event GameObjectHook OnObjectDisabled;
    internal event GameObjectHook OnObjectDestroyed;

    public IEnumerable<GameObject> FindAll(bool includeGlobal = false) => gameObjects.Where(g => includeGlobal || !g.Flags.HasFlag(ObjectFlags.Global));
    public IEnumerable<T> FindAll<T>() where T : GameObject => gameObjects.OfType<T>();
    public T? Find<T>() where T : GameObject => gameObjects.OfType<T>().FirstOrDefault();
    
    public T Create<T>(Attributes.Attributes? attributes = null, params object[] args) where T : GameObject => Create(() => Constructors.Construct<T>(args), attributes);
    public T Create<T>(Func<T> constructor, Attributes.Attributes? attributes = null) where T : GameObject
    {
        var gameObject = Factory.Construct(constructor, attributes);
        // With creation disabled, the object is still constructed and returned but never queued,
        // counted or announced, so it is never initialized or updated.
        if (DisableObjectCreation)
            return gameObject;

        creations.Enqueue(gameObject);

        Metrics.CreatedRecentlyCount++;
        Metrics.CreatedTotalCount++;

        OnObjectCreated?.Invoke(gameObject);
        return gameObject;
    }

    private void InitializeGameObject(GameObject gameObject)
    {
        // Children created with the object are initialized with it, before any component wakes.
        gameObject.TriggerOnHierarchy(true, o => o.Initialize());

        gameObject.TriggerOnHierarchy(true, o => { o.LifecycleAtLeast(Lifecycle.Initialized); });

        gameObject.TriggerOnHierarchy(true, o => OnObjectInitialized?.Invoke(o));
    }

    public void Update()
    {
        // Iterate over the creation queue. These objects are being created and need
        // to be initialized.
        var creationQueue = creations;
        // A fresh queue is installed before draining, so objects created inside Initialize or the
        // hooks wait for the next Update instead of extending this loop.
        creations = [];
        while (creationQueue.TryDequeue(out var gameObject))
        {
            globalObjects.Add(gameObject);
            // A child whose parent is new as well is initialized and activated with that parent.
            if (gameObject.IsLoaded || gameObject.Parent is { IsLoaded: false })
                continue;

            InitializeGameObject(gameObject);

            gameObject.IsLoaded = true;

            // SetActive enqueues new roots into gameObjects before the pass below counts it, so
            // they are updated in this same Update.
            SetActive(gameObject);
        }

        uint updateCount = 0, setInactiveCount = 0, deletionCount = 0;
        // A destroyed object receives both the disabled and the destroyed hooks, in that order.
        Action<GameObject> destroyed = o =>
        {
            OnObjectDisabled?.Invoke(o);
            OnObjectDestroyed?.Invoke(o);
            deletionCount++;
        };

        // Only active roots are queued, so destroyed children, taken out of their parents, and
        // inactive roots that have left the queue are destroyed here.
        foreach (var deleted in deletions.Where(o => o.Parent != null || !gameObjects.Contains(o)).ToList())
        {
            deleted.LifecycleAtLeast(Lifecycle.Destroyed, destroyed);
            deleted.Parent?.RemoveChild(deleted);
            deletions.Remove(deleted);
        }

        // Each root is taken from the front and, while it lives, put back at the end before its
        // update, so Find sees every root wherever in the frame it is called. Deleted and inactive
        // roots are not re-enqueued, so they drop out of the update queue. An inactive object
        // comes back only when SetActive queues it again.
        for (var count = gameObjects.Count; count > 0; count--)
        {
            var gameObject = gameObjects.Dequeue();
            if (deletions.Remove(gameObject))
                gameObject.LifecycleAtLeast(Lifecycle.Destroyed, destroyed);
            else if (gameObject.State == State.Active)
            {
                gameObjects.Enqueue(gameObject);
                gameObject.LifecycleAtLeast(Lifecycle.Started);
                gameObject.TriggerOnHierarchy(obj =>
                {
                    // A throwing component is logged, and the remaining components and the
                    // object's own Update still run.
                    foreach (var component in obj.Components.Where(c => c.Enabled))
                        try
                        {
                            component.Update();
                        }
                        catch (System.Exception e)
                        {
                            component.Logger.Error(e);
                        }

                    obj.Update();
                    // Counted once per object the callback visits, so children add to the total,
                    // not just roots.
                    updateCount++;
                });
            }
            else
                gameObject.TriggerOnHierarchy(_ => setInactiveCount++);
        }

        // Recent counts describe only this Update. Totals are running sums kept in ulong.
        Metrics.DestroyedRecentlyCount = deletionCount;
        Metrics.DestroyedTotalCount += deletionCount;

        Metrics.UpdatedRecentlyCount = updateCount;
        Metrics.UpdatedTotalCount += updateCount;

        Metrics.SetInactiveRecentlyCount = setInactiveCount;
        Metrics.SetInactiveTotalCount += setInactiveCount;

        // Create increments this between Updates, so clearing it here makes it cover the period
        // since the last Update.
        Metrics.CreatedRecentlyCount = 0;
    }

    public void FixedUpdate()
    {
        // Only objects already in the update queue are visited. Objects still in creations get no
        // FixedUpdate until they have passed through one Update.
        // A snapshot, so an object that a FixedUpdate activates joins the queue without breaking it.
        foreach (var gameObject in gameObjects.Where(g => g.State == State.Active).ToList())
            gameObject.TriggerOnHierarchy(obj =>
            {
                foreach (var component in obj.Components.Where(c => c.Enabled))
                    try
                    {
                        component.FixedUpdate();
                    }
                    catch (System.Exception e)
                    {
                        component.Logger.Error(e);
                    }
            });
    }

    public void Destroy(GameObject gameObject)
    {
        // Destroy only marks the object. It is removed when Update next dequeues it, and a HashSet
        // makes repeated calls harmless.
        if (gameObject.State == State.Destroyed)
            return;

        deletions.Add(gameObject);
    }

    public bool SetActive(GameObject gameObject)
    {
        // Returns false for objects that are already active or not yet loaded.
        if (gameObject.State == State.Active || !gameObject.Lifecycle.IsLoaded())
            return false;

        gameObject.Lifecycle &= ~Lifecycle.Disabled;
        gameObject.Lifecycle |= Lifecycle.Active;
        gameObject.LifecycleAtLeast(Lifecycle.Loaded | Lifecycle.Active | Lifecycle.Initialized, o => OnObjectEnabled?.Invoke(o));

        // Children are never queued on their own. Update reaches them through their root's
        // hierarchy. A root disabled and enabled again before Update is still queued.
        if (!gameObject.Flags.HasFlag(ObjectFlags.Child) && !gameObjects.Contains(gameObject))
            gameObjects.Enqueue(gameObject);
        
        return true;
    }

    public void SetInactive(GameObject gameObject)
    {
        // An object that is destroyed or not active only gets the Disabled flag, with no OnDisable
        // calls or hooks.
        if (gameObject.State == State.Destroyed || !gameObject.Lifecycle.IsActive())
        {
            gameObject.Lifecycle |= Lifecycle.Disabled;
            return;
        }

        gameObject.TriggerOnHierarchy(o =>
        {
            // Only components that have started and are enabled are switched off and receive
            // OnDisable.
            foreach (var component in o.Components.Where(c => c is { Lifecycle: >= Lifecycle.Started } && c.Enabled))
            {
                component.Lifecycle &= ~Lifecycle.Active;

                component.OnDisable();
            }

            o.OnDisable();
            OnObjectDisabled?.Invoke(o);
        });
        // Cleared on the whole hierarchy only after the walk, which visits children only while
        // their parent is active.
        gameObject.TriggerOnHierarchy(true, o => o.Lifecycle &= ~Lifecycle.Active);
        gameObject.Lifecycle |= Lifecycle.Disabled;
    }

    /// <summary>
    /// Recently values cover a single Update, and Total values accumulate across all Updates.
    /// </summary>
    public class ObjectMetrics
    {
        public uint CreatedRecentlyCount { get; internal set; }
        public ulong CreatedTotalCount { get; internal set; }

        public uint UpdatedRecentlyCount { get; internal set; }
        public ulong UpdatedTotalCount { get; internal set; }

        public uint SetInactiveRecentlyCount { get; internal set; }
        public ulong SetInactiveTotalCount { get; internal set; }

        public uint DestroyedRecentlyCount { get; internal set; }
        public ulong DestroyedTotalCount { get; internal set; }
    }
}
