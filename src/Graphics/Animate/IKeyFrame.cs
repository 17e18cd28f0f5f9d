/*
 * An animation key frame that reports its duration as a float.
 */
namespace Lycoris.Graphics.Animate;

public interface IKeyFrame
{
    public float Duration { get; }
}
