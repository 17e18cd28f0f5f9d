using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Graphics.Animate;
using Lycoris.Graphics.Geometry;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Text;
using Lycoris.Test;
using Microsoft.Xna.Framework;

// The library's example: a free camera looking at an animated sprite, a rectangle and a text.
using var engine = new Engine(() =>
{
    GameObject.Create<FreeCamera>().Transform.Position = new Vector3(0, 0, 80);

    var sheet = new SpriteSheet(Resources.LoadTextureS("sheet.png"));
    for (var i = 0; i < 4; i++) sheet.Regions.Add(new TextureMask(i * 16, 0, 16, 16, true));
    var sprite = GameObject.Create<Sprite2D>();
    sprite.Transform.Position = new Vector3(-30, -10, 0);
    sprite.Animator.TryAdd(Animation2D.Uniform("cycle", 0.25f, Enumerable.Range(0, 4).Select(i => new CellSprite(sheet, i)).ToArray()));
    sprite.Animator.Play("cycle", true);

    var rectangle = GameObject.Create<Lycoris.Graphics.Geometry.Rectangle>();
    rectangle.Transform.Position = new Vector3(0, -10, 0);
    rectangle.Width = 20;
    rectangle.Height = 12;
    rectangle.Color = Color.Orange;
    rectangle.FindComponent<Geometry2DRenderer>().Texture = Engine.Graphics.CreateTexture2D(1, 1);

    var text = GameObject.Create<SimpleText>();
    text.Transform.Position = new Vector3(-30, 25, 0);
    text.TextColor = Color.White;
    text.Value = "Lycoris\nexample";
});
engine.Run();

/// <summary>
/// An object with a sprite renderer and its animator.
/// </summary>
public class Sprite2D : GameObject
{
    [Lycoris.Discovery.Annotations.AutoAttached] public SpriteRenderer Renderer = null!;
    [Lycoris.Discovery.Annotations.AutoAttached] public SpriteAnimator Animator = null!;
}
