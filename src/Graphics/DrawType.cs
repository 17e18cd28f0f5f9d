/*
 * Three draw categories: default, world sprite and UI.
 */
namespace Lycoris.Graphics;

public enum DrawType
{
    Default,
    WorldSprite,
    UI
}
