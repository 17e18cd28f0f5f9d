/*
 * Reads and writes vsync and multisampling straight on the device manager; ApplyChanges is never
 * called here.
 */
namespace Lycoris.Graphics;

public class GraphicsSettings(GraphicsApi graphics)
{
	public bool VSync
	{
		get => graphics.Manager.SynchronizeWithVerticalRetrace;
		set => graphics.Manager.SynchronizeWithVerticalRetrace = value;
	}

	public bool MultiSampling
	{
		get => graphics.Manager.PreferMultiSampling;
		set => graphics.Manager.PreferMultiSampling = value;
	}
}
