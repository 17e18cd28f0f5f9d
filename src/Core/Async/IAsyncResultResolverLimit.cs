/*
 * Limits that gate when a resolver may force a task: always, after a number of checks, or after a
 * time deadline.
 */
namespace Lycoris.Core.Async;

public interface IAsyncResultResolverLimit
{

    private class AlwaysPastLimit : IAsyncResultResolverLimit
    {
        public bool IsPastLimit => true;
    }

    public class StepCount(int maxSteps = 0) : IAsyncResultResolverLimit
    {
        private readonly int maxStepCount = maxSteps;
        private int stepCount = 0;

        /// <summary>
        /// Each query counts. StepCount(2) returns false, false, then true, so the third matching
        /// check resolves.
        /// </summary>
        public bool IsPastLimit => stepCount++ >= maxStepCount;
        public bool Poll => stepCount >= maxStepCount;
    }

    public class Timeout : IAsyncResultResolverLimit
    {
        private readonly long deadline;

        public Timeout(long millis)
        {
            // The deadline is fixed at construction from the engine's total milliseconds.
            deadline = Engine.Time.TotalMillis + millis;
        }

        public bool IsPastLimit => Engine.Time.TotalMillis >= deadline;
    }

    public static readonly IAsyncResultResolverLimit Immediate = new AlwaysPastLimit();

    bool IsPastLimit { get; }
    public bool Poll => IsPastLimit;
}
