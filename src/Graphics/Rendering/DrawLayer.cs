/*
 * Layer values spaced 1000 apart, leaving room between them; UI sits highest at 10000.
 */
namespace Lycoris.Graphics.Rendering;

public enum DrawLayer
{
    Default = 0,
    Transparent3D = 1000,
    ByDistance3D = 2000,
    Sprite = 3000,
    TransparentSprite = 4000,
    SpriteYSort = 5000,
    SpriteZSort = 6000,
    ByDistanceSprite = 7000,
    UI = 10000
}
