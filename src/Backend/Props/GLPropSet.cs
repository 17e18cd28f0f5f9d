using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Props;

/// <summary>
/// The render state for the next draws: a rasterizer state (its cull mode can be overridden), a
/// blend state and one prop of each kind. Setting replaces the earlier value of the same kind;
/// the state reaches the device when it is applied, and what is not set takes MonoGame's default.
/// </summary>
public class GLPropSet
{
    private static readonly Dictionary<(RasterizerState, CullMode, bool), RasterizerState> RasterizerStates = new();
    private static readonly Dictionary<(bool, bool, CompareFunction), DepthStencilState> DepthStencilStates = new();

    private readonly Dictionary<Type, GLProp> props = new();
    private RasterizerState? rasterizerState;
    private CullMode? cullMode;
    private BlendState? blendState;

    /// <summary>
    /// The depth-write prop in the set, added with depth writes on if missing; changing it changes
    /// the set.
    /// </summary>
    public DepthBufferWriteProp DepthBufferWrite =>
        (DepthBufferWriteProp)(props.TryGetValue(typeof(DepthBufferWriteProp), out var prop)
            ? prop
            : props[typeof(DepthBufferWriteProp)] = DepthBufferWriteProp.Default);

    /// <summary>
    /// Also drops a cull mode set before.
    /// </summary>
    public GLPropSet Set(RasterizerState state)
    {
        rasterizerState = state;
        cullMode = null;
        return this;
    }

    /// <summary>
    /// Overrides only the cull mode of the rasterizer state.
    /// </summary>
    public GLPropSet Set(CullMode mode)
    {
        cullMode = mode;
        return this;
    }

    public GLPropSet Set(BlendState state)
    {
        blendState = state;
        return this;
    }

    /// <summary>
    /// The set keeps a copy, so later changes to it do not reach the prop passed in.
    /// </summary>
    public GLPropSet Set(GLProp prop)
    {
        props[prop.GetType()] = prop.Copy();
        return this;
    }

    public GLPropSet SetAll(IEnumerable<GLProp> all)
    {
        foreach (var prop in all)
            Set(prop);
        return this;
    }

    internal void Apply(GraphicsDevice device)
    {
        var state = new GLProp.DeviceState();
        foreach (var prop in props.Values)
            prop.Apply(ref state);

        var rasterizer = rasterizerState ?? RasterizerState.CullCounterClockwise;
        var cull = cullMode ?? rasterizer.CullMode;
        var scissor = state.Scissor != null;
        if (cull != rasterizer.CullMode || scissor != rasterizer.ScissorTestEnable)
            rasterizer = Derive(rasterizer, cull, scissor);
        device.RasterizerState = rasterizer;
        device.BlendState = blendState ?? BlendState.Opaque;
        device.DepthStencilState = DepthStencil(state.DepthTest, state.DepthWrite, state.DepthFunction);
        if (state.Scissor is { } rectangle)
            device.ScissorRectangle = rectangle;
    }

    internal void Clear()
    {
        props.Clear();
        rasterizerState = null;
        cullMode = null;
        blendState = null;
    }

    /// <summary>
    /// States bound to a device cannot change, so each variant is made once and kept.
    /// </summary>
    private static RasterizerState Derive(RasterizerState source, CullMode cull, bool scissor)
    {
        if (!RasterizerStates.TryGetValue((source, cull, scissor), out var state))
        {
            RasterizerStates[(source, cull, scissor)] = state = new RasterizerState
            {
                CullMode = cull,
                ScissorTestEnable = scissor,
                FillMode = source.FillMode,
                DepthBias = source.DepthBias,
                SlopeScaleDepthBias = source.SlopeScaleDepthBias,
                MultiSampleAntiAlias = source.MultiSampleAntiAlias,
                DepthClipEnable = source.DepthClipEnable
            };
        }

        return state;
    }

    private static DepthStencilState DepthStencil(bool test, bool write, CompareFunction function)
    {
        if (!DepthStencilStates.TryGetValue((test, write, function), out var state))
        {
            DepthStencilStates[(test, write, function)] = state = new DepthStencilState
            {
                DepthBufferEnable = test,
                DepthBufferWriteEnable = write,
                DepthBufferFunction = function
            };
        }

        return state;
    }
}
