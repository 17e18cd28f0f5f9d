/*
 * Sprite animation whose Repeat flag seeds each playback span it creates; Uniform gives every
 * sprite the same duration, so three sprites at 0.1 last 0.3 seconds.
 */
using System.Linq;

namespace Lycoris.Graphics.Animate;

public class Animation2D : Animation<KeyFrame2D>
{
    public bool Repeat;

    public static Animation2D Uniform(string name, float duration, params Sprite[] sprites)
    {
        var animation = new Animation2D(name);
        animation.KeyFrames.AddRange(sprites.Select(s => new KeyFrame2D(s, duration)));
        
        return animation;
    }

    public Animation2D(string name)
    {
        Name = name;
    }

    internal AnimationSpan<KeyFrame2D> CreateSpan()
    {
        return new AnimationSpan<KeyFrame2D>(this, Repeat);
    }
}
