namespace Lycoris.Backend.Props;

/// <summary>
/// Whether fragments are tested against the depth buffer.
/// </summary>
public class DepthTestProp(bool enabled) : GLProp
{
    /// <summary>
    /// Depth testing on; a new instance on every read.
    /// </summary>
    public static DepthTestProp Default => new(true);

    public bool Enabled { get; } = enabled;

    internal override void Apply(ref DeviceState state) => state.DepthTest = Enabled;
}
