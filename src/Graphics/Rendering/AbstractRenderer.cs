/*
 * Base class for drawable components. It keeps a draw layer, an order number and a draw type, and
 * each of their setters asks the owning game object's components to re-sort their drawables.
 * Pipeline initialization reads one key at a time and handles the four shared keys itself. Any
 * other key goes to a subclass through InitializeFromKey, and a key that no level claims is logged
 * and skipped so reading can go on. Subclasses supply Draw.
 */
using System.Diagnostics.CodeAnalysis;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Props;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Serialization;

namespace Lycoris.Graphics.Rendering;

[Serialized]
[AllowUIUpdate]
public abstract class AbstractRenderer : Component, IDrawable
{
    /// <summary>
    /// Extra GL state props used when drawing; each pipeline "Props" entry adds one prop to the set
    /// rather than replacing it.
    /// </summary>
    [Serialized(SerializedFlags.Ignore)]
    // ReSharper disable once MemberCanBePrivate.Global
    public HashSet<GLProp> Props = new();

    private DrawLayer drawLayer;
    private int drawOrder;
    private DrawType drawType;

    public abstract void Draw(IRenderSpan renderSpan);

    [ShowInUI]
    public virtual DrawLayer DrawLayer
    {
        get => drawLayer;
        set => SetDrawLayer(value);
    }

    [ShowInUI]
    public virtual int DrawOrder
    {
        get => drawOrder;
        set => SetDrawOrder(value);
    }
    
    [ShowInUI]
    public DrawType DrawType
    {
        get => drawType;
        set => SetDrawType(value);
    }
    
    /// <summary>
    /// With no game object attached, only the field is stored and no re-sort happens; the other two
    /// setters follow the same rule.
    /// </summary>
    public void SetDrawLayer(DrawLayer drawLayer)
    {
        this.drawLayer = drawLayer;
        GameObject?.Components.SortDrawables();
    }

    public void SetDrawOrder(int drawOrder)
    {
        this.drawOrder = drawOrder;
        GameObject?.Components.SortDrawables();
    }
    
    public void SetDrawType(DrawType drawType)
    {
        this.drawType = drawType;
        GameObject?.Components.SortDrawables();
    }

    protected internal override void InitializeFromPipeline(PipelineInitializer pipelineInitializer)
    {
        // The loop ends when no keys are left; every branch must consume its key's value, which is
        // why an unclaimed key calls Skip.
        while (pipelineInitializer.NextKey(out var key))
        {
            switch (key)
            {
                case "DrawLayer": DrawLayer = pipelineInitializer.Next<DrawLayer>(key); break;
                case "DrawOrder": DrawOrder = pipelineInitializer.Next<int>(key); break;
                case "Props": Props.Add(pipelineInitializer.Next<GLProp>(key)); break;
                case "DrawType": DrawType = pipelineInitializer.Next<DrawType>(key); break;
                default:
                    if (InitializeFromKey(key, pipelineInitializer))
                        break;
                    
                    Logger.Warn("Unknown key during initialization \"{}\"", key);
                    pipelineInitializer.Skip();
                    break;
            }
        }
    }

    /// <summary>
    /// A subclass returns true once it has consumed the key's value; false makes the base class
    /// warn and skip it.
    /// </summary>
    protected virtual bool InitializeFromKey 
    (
        string key, PipelineInitializer pipelineInitializer
    ) => false;
}
