/*
 * A texture renderer driven by a sprite. When the internal override sprite is set, it replaces the
 * configured one. Whichever sprite is current applies itself to this renderer on Awake and on
 * every Update. An override mask likewise takes priority over the normal mask when vertices are
 * built.
 */
using Lycoris.Discovery;
using Lycoris.Discovery.Annotations;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Serialization;

namespace Lycoris.Graphics.Rendering;

[Serialized(SerializedFlags.IncludeSuper)]
[ExcludeInUI(nameof(Texture))]
public class SpriteRenderer : TextureRenderer
{
    [ShowInUI(Order = -1)]
    public Sprite Sprite = Sprite.Empty;

    internal Sprite? OverrideSprite = null;
    
    public Sprite CurrentSprite => OverrideSprite ?? Sprite;

    protected override TextureMask UsedMask => OverrideMask ?? Mask;
    
    private TextureMask? overrideMask;
    internal TextureMask? OverrideMask
    {
        get => overrideMask;
        set
        {
            // Only a different instance marks the vertices dirty, so assigning the same mask again
            // doesn't rebuild them.
            if (overrideMask != value)
                IsDirty = true;
            
            overrideMask = value;
        }
    }

    protected internal override void Awake()
    {
        CurrentSprite.Apply(this);
    }

    protected internal override void Update()
    {
        CurrentSprite.Apply(this);
    }

    protected override bool InitializeFromKey(string key, PipelineInitializer pipelineInitializer)
    {
        if (key == "Sprite") Sprite = pipelineInitializer.Next<Sprite>(key); 
        else return base.InitializeFromKey(key, pipelineInitializer);
        return true;
    }
}
