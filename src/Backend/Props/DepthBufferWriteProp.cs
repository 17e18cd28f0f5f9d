namespace Lycoris.Backend.Props;

/// <summary>
/// Whether drawing writes to the depth buffer.
/// </summary>
public class DepthBufferWriteProp(bool enabled) : GLProp
{
    /// <summary>
    /// Depth writes on; a new instance on every read.
    /// </summary>
    public static DepthBufferWriteProp Default => new(true);

    public bool Enabled { get; set; } = enabled;

    internal override void Apply(ref DeviceState state) => state.DepthWrite = Enabled;
}
