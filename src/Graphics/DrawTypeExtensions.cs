/*
 * Sets the device's rasterizer state for a draw type: Default culls counter-clockwise faces,
 * WorldSprite and UI cull nothing. Any other value throws.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

public static class DrawTypeExtensions
{
	public static void SetupDevice(this DrawType drawType, GraphicsDevice graphicsDevice)
	{
		switch (drawType)
		{
			case DrawType.Default:
				graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
				break;
			case DrawType.WorldSprite:
				graphicsDevice.RasterizerState = RasterizerState.CullNone;
				break;
			case DrawType.UI:
				graphicsDevice.RasterizerState = RasterizerState.CullNone;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(drawType), drawType, null);
		}
	}
}
