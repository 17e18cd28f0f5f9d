using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Props;

/// <summary>
/// The comparison a fragment's depth must pass against the depth buffer.
/// </summary>
public class DepthBufferFunctionProp(CompareFunction function) : GLProp
{
    public CompareFunction Function { get; } = function;

    internal override void Apply(ref DeviceState state) => state.DepthFunction = Function;
}
