using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Graphics.Animate;
using Lycoris.Graphics.Geometry;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Shader;
using Lycoris.Graphics.Text;
using Lycoris.Pipeline;
using Lycoris.Pipeline.Gltf;
using Lycoris.Test;
using Microsoft.Xna.Framework;

// The library's example: a free camera looking at an animated sprite, a rectangle, a text, an OBJ
// model and a glTF model.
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

    var cube = GameObject.Create<ModelObject>();
    cube.Transform.Position = new Vector3(45, 22, 0);
    cube.Transform.Scale = new Vector3(8);
    cube.Transform.Rotation = new Vector3(45, 30, 0);
    cube.Renderer!.Shader = new BeShader();
    cube.Object3D = ObjFile.FromStream(new MemoryStream(Resources.LoadBytes("cube.obj"))).ReadToObject();

    // The BSDF shader's light starts white at the origin with a full white ambient; this lights the
    // model from the front and dims the ambient.
    var scene = GameObject.Create<ModelObject>();
    scene.Transform.Position = new Vector3(45, -32, 0);
    scene.Transform.Scale = new Vector3(5);
    var bsdf = (BSDFShader)scene.Renderer!.Shader;
    bsdf.PrimaryLight.Position = new Vector3(20, 0, 60);
    bsdf.AmbientLight.Intensity = 0.3f;
    scene.Object3D = GltfFile.FromStream(new MemoryStream(Resources.LoadBytes("scene.glb"))).ReadToObject();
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
