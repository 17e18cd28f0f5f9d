/*
 * Tracks playback of one animation as the current keyframe index and the seconds left on that
 * frame, advanced by NextFrame each tick. The span keeps a reference to the animation's keyframe
 * list rather than a copy, so edits to that list show up during playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lycoris.Core;

namespace Lycoris.Graphics.Animate;

internal class AnimationSpan<T>(Animation<T> animation, bool repeat) where T : IKeyFrame
{
    private int frameIndex;
    private float frameTimeLeft = animation.KeyFrames.Select(k => k.Duration).FirstOrDefault();
    private readonly List<T> keyframes = animation.KeyFrames;

    public Animation<T> Animation { get; } = animation;
    public bool Repeat { get; set; } = repeat;
    public bool Finished => !Repeat && FinishedOnce;
    public bool FinishedOnce { get; private set; }
    /// <summary>
    /// Elapsed seconds are the durations up to and including the current frame minus the time left;
    /// with durations [0.5, 0.5], index 1 and 0.2 left, this gives 0.8.
    /// </summary>
    public float AnimationTime => keyframes.Slice(0, frameIndex + 1).Sum(t => t.Duration) - frameTimeLeft;

    public void Reset()
    {
        frameIndex = 0;
        frameTimeLeft = keyframes.Select(k => k.Duration).FirstOrDefault();
        FinishedOnce = false;
    }

    public T SetFrame(int index)
    {
        return keyframes[frameIndex = index];
    }

    public T NextFrame(DeltaTime deltaTime)
    {
        T keyframe;
        try
        {
            keyframe = keyframes[frameIndex];
        }
        catch (System.Exception)
        {
            frameIndex = 0;
            return keyframes[frameIndex];
        }
        
        // A fixed SetTime restarts the walk from before frame 0 on every call, landing on the
        // frame that contains that time.
        if (Animation.SetTime is { } setTime)
        {
            frameIndex = -1;
            frameTimeLeft = -setTime;
        }
        else
        {
            // Min clamps the remainder in case the frame's duration was shortened meanwhile.
            frameTimeLeft =
                Math.Min(keyframe.Duration, frameTimeLeft) - deltaTime.DeltaSeconds;
        }
        
        if (frameTimeLeft > 0)
            return keyframe;
        
        if (Repeat && frameIndex + 1 >= keyframes.Count)
            frameIndex = -1;
        
        // Overshoot carries into the following frames, so one long tick can skip several: with
        // durations of 0.1 each, 0.05 left and a delta of 0.18, playback ends on the third frame
        // with 0.07 left.
        while (frameTimeLeft <= 0 && frameIndex + 1 < keyframes.Count)
        {
            frameTimeLeft = keyframes[++frameIndex].Duration + frameTimeLeft;
        }
        
        // Stays true once finished while not repeating; otherwise it is true only when time ran
        // past the last frame's end.
        FinishedOnce = Finished || frameTimeLeft <= 0;
        return keyframes[frameIndex];
    }
}
