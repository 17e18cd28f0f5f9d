/*
 * Holds a value that may arrive later from a task. Subscribing to the task sets Value and
 * IsPresent once it produces a result, and the task-backed variant blocks on the task when Get is
 * called before then.
 */
namespace Lycoris.Core.Async;

public class Once
{
    public static Once<T> New<T>(T value) => new Once<T>(value);
    public static Once<T> From<T>(Task<T> task) => new TaskedOnce<T>(task);
    public static Once<T> From<T>(SubscribableTask<T> task) => new TaskedOnce<T>(task);

    private class TaskedOnce<T> : Once<T>
    {
        private readonly Func<T> eagerHandler;

        public TaskedOnce(SubscribableTask<T> task) : base(task)
        {
            eagerHandler = task.Get;
        }

        /// <summary>
        /// The base constructor wraps the raw task only to subscribe; this handler blocks on the
        /// raw task itself.
        /// </summary>
        public TaskedOnce(Task<T> task) : base(task)
        {
            eagerHandler = () => AsyncTaskManager.Get(task);
        }

        /// <summary>
        /// Blocks on the task until a value is present.
        /// </summary>
        public override T Get() => IsPresent ? Value : eagerHandler();
    }
}

public class Once<T>
{
    public T? Value { get; private set; }
    public bool IsPresent { get; private set; }

    public virtual T? Get() => Value;

    public Once(T value)
    {
        SetValue(value);
    }

    public Once(SubscribableTask<T> task)
    {
        task.Subscribe(SetValue);
    }

    public Once(Task<T> task)
    {
        SubscribableTask<T>.Wrap(task).Subscribe(SetValue);
    }

    private void SetValue(T value)
    {
        Value = value;
        IsPresent = true;
    }
}
