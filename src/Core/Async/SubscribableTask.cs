/*
 * A task whose result is pushed to subscriber actions, then an optional callback, then finalizers,
 * all on the pool thread that produced it. Each instance owns the subscriber and finalizer lists
 * that its running task reads, so additions made before the result is produced are run, and later
 * ones are not.
 */
namespace Lycoris.Core.Async;

public class SubscribableTask<T> : LimitedTask<T>
{
    private readonly List<Action<T>> subscribers;
    private readonly List<Action> finalizers;

    public static SubscribableTask<T> Wrap(Task<T> task) => new SubscribableTask<T>(task, AsyncResultResolver.None);
    /// <summary>
    /// Unlike Wrap, this hands the wrapper to the engine task manager so it is checked each frame.
    /// </summary>
    public static SubscribableTask<T> Submit(Task<T> task) => Engine.TaskManager.SubmitTask(Wrap(task));

    public SubscribableTask(Task<T> task, AsyncResultResolver resolvers) : this(task, resolvers, [], []) { }
    public SubscribableTask(Func<T> producer, AsyncResultResolver resolver, Action<T>? callback = null) : this(producer, resolver, [], [], callback)
    { }

    /// <summary>
    /// The lists are built before the base call so that the closure passed to the base constructor
    /// and this instance share the same lists.
    /// </summary>
    private SubscribableTask(Func<T> producer, AsyncResultResolver resolver, List<Action<T>> subscribers, List<Action> finalizers, Action<T>? callback) : base(CreateSubscribedTask(producer, subscribers, finalizers, callback), resolver)
        => (this.subscribers, this.finalizers) = (subscribers, finalizers);

    private SubscribableTask(Task<T> task, AsyncResultResolver resolver, List<Action<T>> subscribers, List<Action> finalizers) : base(CreateSubscribedTask(task, subscribers, finalizers), resolver)
        => (this.subscribers, this.finalizers) = (subscribers, finalizers);

    public Once<T> ToOnce() => Once.From(this);
    public SubscribableTask<T> Subscribe(Action<T> action)
    {
        lock(subscribers) subscribers.Add(action);
        return this;
    }

    public SubscribableTask<T> Subscribe(Action action)
    {
        lock(subscribers) subscribers.Add(_ => action());
        return this;
    }

    public SubscribableTask<T> AddFinalizer(Action action)
    {
        lock(finalizers) finalizers.Add(action);
        return this;
    }

    /// <summary>
    /// The new task blocks on this task's result inside its own thread-pool work item, and is
    /// handed to the task manager, which resolves it as the resolver says.
    /// </summary>
    public SubscribableTask<TR> Then<TR>(AsyncResultResolver resolver, Func<T, TR> transformer) => Engine.TaskManager.SubmitTask(new SubscribableTask<TR>(() =>
    {
        T result = Get();
        return transformer(result);
    }, resolver));

    public SubscribableTask<TR> Then<TR>(Func<T, TR> transformer) => Then(AsyncResultResolver.None, transformer);

    /// <summary>
    /// Wrapping a raw task blocks a pool thread on it, and runs it in place if it was never
    /// started.
    /// </summary>
    private static Task<T> CreateSubscribedTask(Task<T> task, List<Action<T>> subscribers, List<Action> finalizers) =>
        CreateSubscribedTask(() => AsyncTaskManager.Get(task), subscribers, finalizers);

    /// <summary>
    /// If the producer throws, the subscribers and callback are skipped and the task faults, but
    /// the finalizers still run.
    /// </summary>
    private static Task<T> CreateSubscribedTask(Func<T> producer, List<Action<T>> subscribers, List<Action> finalizers, Action<T>? callback = null) => System.Threading.Tasks.Task.Run(() =>
    {
        // Allows finalizers to run upon nearly anything
        try
        {
            T result = producer();
            // Subscribers run in the order they were added, while the lock is held.
            lock(subscribers) subscribers.ForEach(subscriber => subscriber(result));
            callback?.Invoke(result);
            return result;
        }
        finally
        {
            lock(finalizers) finalizers.ForEach(finalizer => finalizer());
        }
    });
}
