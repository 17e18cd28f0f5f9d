/*
 * Wraps one MonoGame GameTime and computes scaled and unscaled frame deltas once, at construction,
 * from the static settings in effect at that moment.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Core;

public record DeltaTime(GameTime GameTime)
{
    public static float MaximumTime = 0.1f;
    public static float Scale = 1.0f;
    public static float FixedUpdateInterval = 0.02f; // * 50 times per second
    private static long MaximumTimeMillis => (long)(MaximumTime * 1000);

    /// <summary>
    /// Elapsed time is capped at MaximumTime before scaling. For example, a 250 ms frame with
    /// MaximumTime 0.1 and Scale 0.5 is capped to 100 ms, then scaled to 50.
    /// </summary>
    public long DeltaMillis { get; } = (long)(Math.Min((long)GameTime.ElapsedGameTime.TotalMilliseconds, MaximumTimeMillis) * Scale);

    public float DeltaSeconds { get; } = Math.Min((float)GameTime.ElapsedGameTime.TotalSeconds, MaximumTime) * Scale;

    // Delta in unmodified unity seconds, independent of time scale
    public float RealDeltaSeconds { get; } = (float)GameTime.ElapsedGameTime.TotalSeconds;

    public float RealDeltaMillis { get; } = (float)GameTime.ElapsedGameTime.TotalMilliseconds;

    public long TotalMillis { get; } = (long)GameTime.TotalGameTime.TotalMilliseconds;

    public float TotalSeconds { get; } = (float)GameTime.TotalGameTime.TotalSeconds;
}
