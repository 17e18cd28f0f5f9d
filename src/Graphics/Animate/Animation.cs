/*
 * Base for named animations: an ordered keyframe list and an optional SetTime that pins playback
 * to a fixed time.
 */
using System.Collections.Generic;

namespace Lycoris.Graphics.Animate;

public abstract class Animation<T> where T: IKeyFrame
{
    public string Name { get; protected init; }
    public List<T> KeyFrames { get; } = [];
    public float? SetTime { get; set; }
    
    protected Animation() { }
}
