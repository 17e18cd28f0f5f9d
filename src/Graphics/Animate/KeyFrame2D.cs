namespace Lycoris.Graphics.Animate;

/// <summary>
/// Duration is in seconds, the unit NextFrame subtracts.
/// </summary>
public class KeyFrame2D(Sprite sprite, float duration) : IKeyFrame
{
    public Sprite Sprite { get; set; } = sprite;
    public float Duration { get; set; } = duration;

    public void Deconstruct(out Sprite sprite, out float duration)
    {
        sprite = Sprite;
        duration = Duration;
    }
}
