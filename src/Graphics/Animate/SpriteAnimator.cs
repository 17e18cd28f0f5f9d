/*
 * Plays named sprite animations on the GameObject's SpriteRenderer by setting its OverrideSprite
 * each Update from an AnimationSpan. Play picks the animation and builds a span. When a
 * non-repeating span finishes, Update calls Stop, which clears the name so playback falls back to
 * BaseAnimation, or releases the override if there is none. Awake must find the renderer before
 * Update runs, and animations are keyed by their Name.
 */
using System.Collections.Generic;
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics.Rendering;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Serialization;

using static Lycoris.Core.Exception.Exceptions;

namespace Lycoris.Graphics.Animate;

[Serialized, AllowUIUpdate]
public class SpriteAnimator : Component
{
    private SpriteRenderer spriteRenderer = null!;
    
    [Serialized]
    public readonly Dictionary<string, Animation2D> Animations = new();
    private AnimationSpan<KeyFrame2D>? animationSpan = null;
    private string? animation;
    
    [ShowInUI]
    public bool Repeat;
    [ShowInUI]
    public bool Frozen;
    [Serialized(SerializedFlags.Ignore)]
    public string? Animation
    {
        get => animation;
        set => Play(value);
    }

    public string? BaseAnimation { get; set; }
        
    public float? CurrentAnimationTime => animationSpan?.AnimationTime;

    public Animation2D? CurrentAnimation
    {
        get
        {
            // An explicit Animation wins over BaseAnimation; a name missing from Animations makes
            // the dictionary indexer throw KeyNotFoundException.
            var animation = Animation ?? BaseAnimation;
            
            return animation is null ? null 
                : Animations[animation];
        }
    }

    public void Play(string? animation, bool? repeat = null)
    {
        // Replaying the current name neither restarts it nor changes its repeat setting.
        if (Animation == animation)
            return;

        var newAnimation = Animations[ThrowIfNull(animation)];
        this.animation = animation;
        animationSpan = newAnimation.CreateSpan();
        // An explicit repeat beats the component's Repeat, which in turn replaces the
        // Animation2D's own flag passed in by CreateSpan.
        animationSpan.Repeat = repeat ?? Repeat;
    }

    public void Play(string animation, int frame)
    {
        // Only a different name gets a fresh span; this overload keeps the Animation2D's own
        // Repeat flag.
        if (this.animation != animation)
        {
            var newAnimation = Animations[ThrowIfNull(animation)];
            this.animation = animation;
            animationSpan = newAnimation.CreateSpan();
        }

        ThrowIfNull(animationSpan).SetFrame(frame);
    }

    public void Play(int frame)
    {
        ThrowIfNull(animationSpan).SetFrame(frame);
    }

    public void Stop()
    {
        // The span is kept; Update sees that it no longer matches CurrentAnimation and then
        // switches to BaseAnimation or clears the override.
        animation = null;
    }

    public bool TryAdd(Animation2D animation)
    {
        return Animations.TryAdd(animation.Name, animation);
    }

    public void Remove(string key)
    {
        Animations.Remove(key);
    }

    protected internal override void Awake()
    {
        spriteRenderer = ThrowIfNull(GameObject.FindComponent<SpriteRenderer>());
    }

    protected internal override void Update()
    {
        // The first Update that has something to play only builds the span; frames start advancing
        // on the next call.
        if (animationSpan is null && CurrentAnimation is not null)
        {
            animationSpan = CurrentAnimation.CreateSpan();
            return;
        }
        
        // A finished span of the current animation, or nothing to play, hands drawing back to the
        // renderer's own sprite.
        if (animationSpan is null || (animationSpan.Finished && animationSpan.Animation == CurrentAnimation) || CurrentAnimation is null)
        {
            spriteRenderer.OverrideSprite = null;
            return;
        }

        // Frozen keeps the last sprite on screen without advancing time.
        if (!Frozen)
        {
            if (animationSpan.Animation != CurrentAnimation)
            {
                animationSpan = CurrentAnimation.CreateSpan();
            }

            var (sprite, _) = animationSpan.NextFrame(Engine.Time);

            spriteRenderer.OverrideSprite = sprite;

            // Clearing the name lets the next Update fall back to BaseAnimation.
            if (animationSpan.Finished)
            {
                Stop();
            }
        }
    }

    protected internal override void InitializeFromPipeline(PipelineInitializer pipelineInitializer)
    {
        while (pipelineInitializer.NextKey(out var key))
        {
            switch (key)
            {
                case nameof(BaseAnimation):
                    BaseAnimation = pipelineInitializer.Next<string>(key);
                    continue;

                case nameof(Animations):
                    // Each Animations entry adds one animation; TryAdd ignores a duplicate name.
                    TryAdd(pipelineInitializer.Next<Animation2D>(key));
                    continue;

                case nameof(Repeat):
                    Repeat = pipelineInitializer.Next<bool>(key);
                    continue;

                case nameof(Frozen):
                    Frozen = pipelineInitializer.Next<bool>(key);
                    continue;
            }

            // The value of an unknown key is skipped so that reading continues with the next key.
            pipelineInitializer.Skip();
            
            Logger.Warn("Unknown pipeline key \"{}\"", key);
        }
    }
}
