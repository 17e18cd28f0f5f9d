/*
 * Keeps submitted tasks and checks them on each update and draw. Cancelled or finished tasks are
 * dropped, and faulted ones rethrow on the checking thread. Forced tasks, or those whose resolver
 * matches the step, are blocked on until done. The rest wait for the next check.
 */
using System.Collections.Concurrent;

using Lycoris.Backend;

namespace Lycoris.Core.Async;

public class AsyncTaskManager : MainThreadHook, IAsyncTaskManager
{
    private ConcurrentQueue<LimitedTask> tasks = new ConcurrentQueue<LimitedTask>();
    private ConcurrentQueue<LimitedTask> buffer = new ConcurrentQueue<LimitedTask>();

    public T SubmitTask<T>(T task) where T : LimitedTask
    {
        tasks.Enqueue(task);
        return task;
    }

    public override void Update()
    {
        base.Update();
        QueryTasks(AsyncCompletionStep.BeforeUpdate);
    }

    public void Draw()
    {
        QueryTasks(AsyncCompletionStep.BeforeDraw);
    }

    public static T Get<T>(Task<T> task)
    {
        if (task.Status == TaskStatus.Created)
        {
            task.RunSynchronously();
        }
        else task.Wait();

        if (task.IsCompletedSuccessfully)
        {
            return task.Result;
        }
        else throw new TaskSchedulerException("Task did not complete successfully");
    }

    /// <summary>
    /// Swapping first means tasks re-enqueued below, or submitted mid-drain, land in the other
    /// queue and wait for the next check instead of being seen again in this pass.
    /// </summary>
    private void QueryTasks(AsyncCompletionStep completionStep)
    {
        ConcurrentQueue<LimitedTask> draining = tasks;
        tasks = buffer;
        buffer = draining;
        
        while(draining.TryDequeue(out LimitedTask? task))
        {
            Task genericTask = task.GenericTask;
            // Cancelled and completed tasks leave the queue for good; a faulted one throws here.
            if (genericTask.IsCanceled) continue;
            if (genericTask.IsFaulted)
            {
                throw genericTask.Exception!;
            }
            if (genericTask.IsCompleted) continue;

            // Resolve blocks the caller until the task ends. A None resolver has no step flags and
            // never matches, so without ResolveNext such a task stays queued until it ends by
            // itself.
            if (task.ForceResolve || task.Resolver.ShouldResolve(completionStep))
            {
                task.Resolve();
                continue;
            }

            tasks.Enqueue(task);
        }
    }
}
