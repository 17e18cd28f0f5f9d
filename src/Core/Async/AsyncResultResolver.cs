namespace Lycoris.Core.Async;

/// <summary>
/// A struct defining conditions for resolving an async task.
/// </summary>
public readonly struct AsyncResultResolver
{
    /// <summary>
    /// Flags naming the loop phases before which the task may be resolved. Zero matches no phase.
    /// </summary>
    public readonly AsyncCompletionStep CompletionStep;
    public readonly IAsyncResultResolverLimit? Limiter;

    /// <summary>
    /// With the defaults, any phase matches, but the null limiter means ShouldResolve stays false.
    /// </summary>
    public AsyncResultResolver(AsyncCompletionStep completionStep = AsyncCompletionStep.Any, IAsyncResultResolverLimit? limiter = null)
    {
        CompletionStep = completionStep;
        Limiter = limiter;
    }

    /// <summary>
    /// An <see cref="AsyncResultResolver"/> where <see cref="Limiter"/> is set as <c>null</c>
    /// and <see cref="CompletionStep"/> is set as <c>none</c>.
    /// </summary>
    public static AsyncResultResolver None => default;

    /// <summary>
    /// An <see cref="AsyncResultResolver"/> where <see cref="CompletionStep"/> is set
    /// to <see cref="AsyncCompletionStep.BeforeUpdate"/> and <see cref="Limiter"/> is set to
    /// <see cref="IAsyncResultResolverLimit.Immediate"/>.
    /// </summary>
    public static AsyncResultResolver BeforeNextUpdate => new AsyncResultResolver(AsyncCompletionStep.BeforeUpdate, IAsyncResultResolverLimit.Immediate);

    /// <summary>
    /// An <see cref="AsyncResultResolver"/> where <see cref="CompletionStep"/> is set
    /// to <see cref="AsyncCompletionStep.BeforeDraw"/> and <see cref="Limiter"/> is set to
    /// <see cref="IAsyncResultResolverLimit.Immediate"/>.
    /// </summary>
    public static AsyncResultResolver BeforeNextDraw => new AsyncResultResolver(AsyncCompletionStep.BeforeDraw, IAsyncResultResolverLimit.Immediate);

    /// <summary>
    /// An <see cref="AsyncResultResolver"/> where <see cref="CompletionStep"/> is set to
    /// <see cref="AsyncCompletionStep.Any"/> and <see cref="Limiter"/> is set to
    /// <see cref="IAsyncResultResolverLimit.Immediate"/>.
    /// </summary>
    public static AsyncResultResolver BeforeAny => new AsyncResultResolver(AsyncCompletionStep.Any, IAsyncResultResolverLimit.Immediate);
    /// <summary>
    /// An <see cref="AsyncResultResolver"/> where <see cref="CompletionStep"/> is set to
    /// <c>none</c> and <see cref="Limiter"/> is set to <c>null</c>.
    /// </summary>
    public static AsyncResultResolver Never => new AsyncResultResolver(0, null);

    /// <summary>
    /// Both conditions must hold: the phase flag must match and the limiter must report past its
    /// limit. A null limiter never resolves. Reading IsPastLimit can change state, for example
    /// StepCount counts each call.
    /// </summary>
    internal bool ShouldResolve(AsyncCompletionStep step) => CompletionStep.HasFlag(step) && (Limiter?.IsPastLimit ?? false);
    /// <summary>
    /// Like ShouldResolve, but reads the limiter's Poll, which StepCount does not advance.
    /// </summary>
    public bool Poll(AsyncCompletionStep step) => CompletionStep.HasFlag(step) && (Limiter?.Poll ?? false);
}
