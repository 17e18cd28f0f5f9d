/*
 * Pairs a task with the resolver the task manager consults; ResolveNext sets a flag so that the
 * next check blocks on the task regardless of resolver.
 */
namespace Lycoris.Core.Async;

public class LimitedTask
{
    public readonly Task GenericTask;
    public readonly AsyncResultResolver Resolver;


    public LimitedTask(Task task, AsyncResultResolver resolver)
    {
        GenericTask = task;
        this.Resolver = resolver;
    }

    public bool IsFinished => GenericTask.IsCompleted || GenericTask.IsFaulted;
    
    internal bool ForceResolve { get; private set; }

    public void ResolveNext()
    {
        ForceResolve = true;
    }

    /// <summary>
    /// A task that was never started runs on the calling thread; otherwise the caller waits for it
    /// to end.
    /// </summary>
    public void Resolve()
    {
        if (GenericTask.Status == TaskStatus.Created)
        {
            GenericTask.RunSynchronously();
            return;
        }
        GenericTask.Wait();
    }
}

public class LimitedTask<T>(Task<T> task, AsyncResultResolver resolver) : LimitedTask(task, resolver)
{
    public readonly Task<T> Task = task;

    /// <summary>
    /// Blocks until the task ends; the task keeps its result for later calls.
    /// </summary>
    public T Get() => AsyncTaskManager.Get(Task);
}
