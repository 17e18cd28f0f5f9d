using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Backend.Props;

/// <summary>
/// One kind of render state. Props compare equal by kind, so a set holds one of each kind.
/// </summary>
public abstract class GLProp
{
    /// <summary>
    /// Writes this prop's part into the state pushed to the device.
    /// </summary>
    internal abstract void Apply(ref DeviceState state);

    internal GLProp Copy() => (GLProp)MemberwiseClone();

    public override bool Equals(object? obj) => obj?.GetType() == GetType();

    public override int GetHashCode() => GetType().GetHashCode();

    /// <summary>
    /// The state the props describe, starting from MonoGame's defaults.
    /// </summary>
    internal struct DeviceState()
    {
        public bool DepthTest = true;
        public bool DepthWrite = true;
        public CompareFunction DepthFunction = CompareFunction.LessEqual;
        public Rectangle? Scissor = null;
    }
}
