/*
 * Convenience overloads that wrap actions, producers or existing tasks into LimitedTask or
 * SubscribableTask objects and pass them to SubmitTask.
 */
using Lycoris.Backend;

namespace Lycoris.Core.Async;

public interface IAsyncTaskManager : IMainThreadHook
{
    T SubmitTask<T>(T task) where T : LimitedTask;

    /// <summary>
    /// The action and callback run together on a thread-pool thread, so the callback finishes
    /// before the task counts as complete.
    /// </summary>
    public LimitedTask Submit(AsyncResultResolver resolver, Action action, Action? callback = null) => Submit(Task.Run(() =>
    {
        action.Invoke();
        callback?.Invoke();
    }), resolver);

    public LimitedTask Submit(Action action, Action? callback = null) => Submit(AsyncResultResolver.None, action, callback);
    /// <summary>
    /// A missing resolver becomes None, whose empty step flags never match, so unless ResolveNext
    /// is called the manager only drops the task once it ends.
    /// </summary>
    public LimitedTask Submit(Task task, AsyncResultResolver? resolver = null) => SubmitTask(new LimitedTask(task, resolver ?? AsyncResultResolver.None));

    public LimitedTask<T> Submit<T>(Func<T> producer, Action<T>? callback = null) => Submit(producer, AsyncResultResolver.None, callback);
    public LimitedTask<T> Submit<T>(Func<T> producer, AsyncResultResolver resolver, Action<T>? callback = null) => Submit(Task.Run(() =>
    {
        T result = producer.Invoke();
        callback?.Invoke(result);
        return result;
    }), resolver);
    public LimitedTask<T> Submit<T>(Task<T> task, AsyncResultResolver? resolver = null) => SubmitTask(new LimitedTask<T>(task, resolver ?? AsyncResultResolver.None));

    public SubscribableTask<T> SubmitSubscribable<T>(Func<T> producer, AsyncResultResolver? resolver = null) => SubmitSubscribable(producer, resolver ?? AsyncResultResolver.None);
    public SubscribableTask<T> SubmitSubscribable<T>(Func<T> producer, Action<T> callback) => SubmitSubscribable(producer, AsyncResultResolver.None, callback);
    /// <summary>
    /// The callback runs inside the task, after the subscribers.
    /// </summary>
    public SubscribableTask<T> SubmitSubscribable<T>(Func<T> producer, AsyncResultResolver resolver, Action<T>? callback = null) => SubmitTask(new SubscribableTask<T>(producer, resolver, callback));
}
