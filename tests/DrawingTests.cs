/*
 * Drives the running engine through the shared fixture: each test builds objects inside
 * fixture.Run, advances frames with fixture.Frames, then reads pixels or state back in another
 * Run. Objects made through Create are tracked and destroyed in Dispose, so nothing from one test
 * stays for the next. Screen checks turn plane coordinates into back-buffer pixels with Scale
 * around the 800x480 centre (400, 240), and colours are compared exactly. The tests cover the
 * update loop, camera mapping and movement, sprite drawing and sorting, animation, rectangles,
 * shaders, lights and the graphics API.
 */
using System.Reflection;
using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Render;
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics;
using Lycoris.Graphics.Animate;
using Lycoris.Graphics.Geometry;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Shader;
using Lycoris.Test;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using IDrawable = Lycoris.Core.Object.IDrawable;
using Rectangle = Lycoris.Graphics.Geometry.Rectangle;

namespace Lycoris.Tests;

/// <summary>
/// Draws through a FreeCamera 20 units in front of the z = 0 plane and reads the back buffer.
/// draw_quad.png is 4x4: red, lime, blue and white 2x2 quarters, red at the top left.
/// </summary>
[Collection("Engine")]
public class DrawingTests(EngineFixture fixture) : IDisposable
{
    /// <summary>
    /// Renderer is used right after Create with no AddComponent, so AutoAttached fields are filled
    /// when the object is made.
    /// </summary>
    public class SpriteObject : GameObject
    {
        [AutoAttached] public SpriteRenderer Renderer = null!;
    }

    public class AnimatedObject : SpriteObject
    {
        [AutoAttached] public SpriteAnimator Animator = null!;
    }

    /// <summary>
    /// Appends the renderer's sprite and the game time whenever the sprite differs from the last
    /// entry; on an empty list LastOrDefault gives a null sprite, so the first non-null sprite is
    /// always recorded.
    /// </summary>
    private class Recorder : Component
    {
        public readonly List<(Sprite Sprite, float At)> Sprites = [];

        protected internal override void Update()
        {
            var sprite = GameObject.FindComponent<SpriteRenderer>().CurrentSprite;
            if (Sprites.LastOrDefault().Sprite != sprite) Sprites.Add((sprite, Engine.Time.TotalSeconds));
        }
    }

    /// <summary>
    /// Counts updates and fixed updates and sums the update deltas, which the loop test compares
    /// against the fixed interval.
    /// </summary>
    private class Counter : Component
    {
        public int Updates, FixedUpdates;
        public float Seconds;

        protected internal override void Update()
        {
            Updates++;
            Seconds += Engine.Time.DeltaSeconds;
        }

        protected internal override void FixedUpdate() => FixedUpdates++;
    }

    private const float Distance = 20;
    // Pixels per world unit on the z = 0 plane: half the 480-pixel height spans Distance · tan 40°.
    private static readonly float Scale = 240 / (Distance * MathF.Tan(MathHelper.ToRadians(40)));

    /// <summary>
    /// Every object made through Create; xUnit makes a new instance per test, so Dispose destroys
    /// only this test's objects.
    /// </summary>
    private readonly List<GameObject> created = [];

    public void Dispose() => fixture.Run(() => created.ForEach(GameObject.Destroy));

    private T Create<T>(Vector3 position = default) where T : GameObject
    {
        var gameObject = GameObject.Create<T>();
        gameObject.Transform.Position = position;
        created.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Places the camera Distance units up the z axis, the distance Scale assumes.
    /// </summary>
    private FreeCamera Camera() => Create<FreeCamera>(new Vector3(0, 0, Distance));

    /// <summary>
    /// A 1x1 texture of one colour, so every pixel the sprite covers shows that colour.
    /// </summary>
    private static Sprite Solid(Color color, string name = null) => Sprite.Of(Engine.Graphics.CreateTextureS(1, 1, color, name: name));

    /// <summary>
    /// The camera is made here too; the 4x4 texture at TextureScaling 2 covers 8 units, so each
    /// quarter spans 4 units and the points at ±2 sit in their centres.
    /// </summary>
    private SpriteObject Quad()
    {
        Camera();
        var sprite = Create<SpriteObject>();
        sprite.Renderer.Sprite = Sprite.Of(Resources.LoadTextureS("draw_quad.png"));
        sprite.Renderer.TextureScaling = 2;
        return sprite;
    }

    /// <summary>
    /// Reads the whole back buffer row after row and picks each point at index y · width + x; every
    /// caller here runs it inside fixture.Run.
    /// </summary>
    private static Color[] BackBuffer(params Point[] points)
    {
        var device = Engine.Graphics.Device;
        var width = device.PresentationParameters.BackBufferWidth;
        var pixels = new Color[width * device.PresentationParameters.BackBufferHeight];
        device.GetBackBufferData(pixels);
        return points.Select(p => pixels[p.Y * width + p.X]).ToArray();
    }

    /// <summary>
    /// The colours on screen at the given points of the z = 0 plane, once the frames have passed.
    /// </summary>
    private Color[] Colors(int frames, params Vector2[] points)
    {
        fixture.Frames(frames);
        // Scale ≈ 240 / (20 · 0.839) ≈ 14.3, so plane point (-2, 2) becomes pixel (400 - 28.6, 240
        // - 28.6) ≈ (371, 211); y is negated because pixel rows grow downward.
        return fixture.Run(() => BackBuffer(points.Select(p => new Point((int)(400 + p.X * Scale), (int)(240 - p.Y * Scale))).ToArray()));
    }

    private Color ColorAt(float x, float y, int frames = 2) => Colors(frames, new Vector2(x, y))[0];

    [Fact]
    public void EngineLoopRunsUpdatesAndFixedUpdatesAtTheInterval()
    {
        var counter = fixture.Run(() => Create<GameObject>().AddComponent<Counter>());
        // The baseline is taken after three frames, so start-up frames are left out of the counts.
        fixture.Frames(3);
        var (updates, fixedUpdates, seconds, start) = fixture.Run(() => (counter.Updates, counter.FixedUpdates, counter.Seconds, Engine.Time.TotalSeconds));
        fixture.Frames(30);
        fixture.Run(() =>
        {
            var elapsed = counter.Seconds - seconds;
            Assert.True(counter.Updates - updates >= 30);
            // Fixed updates times the interval must match the summed update time within 0.021 s
            // either way.
            Assert.InRange((counter.FixedUpdates - fixedUpdates) * DeltaTime.FixedUpdateInterval, elapsed - 0.021f, elapsed + 0.021f);
            Assert.True(Engine.Time.TotalSeconds > start);
        });
    }

    [Fact]
    public void FreeCameraMovesForwardWhileWIsHeld()
    {
        // Keyboard's private SetKeys and _keys are reached by reflection to hold W without a real
        // key press; the saved list is restored in finally so W is not left held for later tests.
        var setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)!;
        var windowKeys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
        var camera = fixture.Run(() =>
        {
            Create<SpriteObject>().Renderer.Sprite = Solid(Color.Red);
            return Camera();
        });
        // The 1x1 red sprite at the origin covers the centre but not the point 0.7 units right;
        // once the camera has moved closer, the sprite grows past that point.
        Assert.Equal(Color.Red, ColorAt(0, 0));
        Assert.NotEqual(Color.Red, ColorAt(0.7f, 0, 0));
        fixture.Run(() => setKeys.Invoke(null, [new List<Keys> { Keys.W }]));
        try
        {
            fixture.Frames(20);
        }
        finally
        {
            fixture.Run(() => setKeys.Invoke(null, [windowKeys]));
        }
        // Twenty frames with W held move the camera from z 20 to below 15.
        fixture.Run(() => Assert.True(camera.Transform.Position.Z < Distance - 5));
        Assert.Equal(Color.Red, ColorAt(0.7f, 0, 0));
    }

    [Fact]
    public void ScreenPointsMapThroughTheCamerasWorldPlace()
    {
        // The camera is made through a parent at (3, 2, 0) with local position (0, 0, Distance),
        // so its world position is (3, 2, 20).
        fixture.Run(() => Create<GameObject>(new Vector3(3, 2, 0)).Instantiate<FreeCamera>().Transform.Position = new Vector3(0, 0, Distance));
        fixture.Frames(2);
        fixture.Run(() =>
        {
            var ray = Engine.Cameras.Current.ScreenPointToRay(new Vector2(400, 240));
            // The top left corner of the screen shows this point of the z = 0 plane.
            var world = Engine.Cameras.Current.ScreenPointToWorld(Vector2.Zero);
            Assert.Equal(new Vector3(3, 2, Distance), ray.Position);
            Assert.Equal(-1, ray.Direction.Z, 3);
            // 400 / 14.3 ≈ 28 and 240 / 14.3 ≈ 16.8, so the top left corner is near (-25, 18.8).
            Assert.Equal(3 - 400 / Scale, world.X, 2);
            Assert.Equal(2 + 240 / Scale, world.Y, 2);
        });
    }

    [Fact]
    public void CameraHidesItsHiddenLayers()
    {
        fixture.Run(() =>
        {
            // The quad goes on the Sprite layer and the camera hides that layer, so the red
            // quarter at (-2, 2) is not drawn.
            Quad().Renderer.DrawLayer = DrawLayer.Sprite;
            created.OfType<FreeCamera>().Single().Camera.HiddenLayers.Add(DrawLayer.Sprite);
        });
        Assert.NotEqual(Color.Red, ColorAt(-2, 2));
    }

    [Fact]
    public void SpriteShowsItsPngUprightTintedByItsColour()
    {
        var sprite = fixture.Run(Quad);
        // Top left red, top right lime, bottom left blue and bottom right white: the texture is
        // not turned upside down.
        Assert.Equal([Color.Red, Color.Lime, Color.Blue, Color.White], Colors(2, new(-2, 2), new(2, 2), new(-2, -2), new(2, -2)));
        // The tint multiplies each texel: white times pure red is red, and lime times pure red is
        // black.
        fixture.Run(() => sprite.Renderer.Color = new Color(255, 0, 0));
        Assert.Equal([Color.Red, Color.Black], Colors(2, new(2, -2), new(2, 2)));
    }

    [Fact]
    public void FlipMirrorsTheTextureInPlace()
    {
        var sprite = fixture.Run(Quad);
        var corners = new Vector2[] { new(-2, 2), new(2, -2) };
        // FlipX swaps left and right, giving lime top left and blue bottom right; both flips give
        // white and red; FlipY alone gives blue and lime.
        fixture.Run(() => sprite.Renderer.FlipX = true);
        Assert.Equal([Color.Lime, Color.Blue], Colors(2, corners));
        fixture.Run(() => sprite.Renderer.FlipY = true);
        Assert.Equal([Color.White, Color.Red], Colors(2, corners));
        fixture.Run(() => sprite.Renderer.FlipX = false);
        Assert.Equal([Color.Blue, Color.Lime], Colors(2, corners));
    }

    [Fact]
    public void CellSpriteShowsItsRegionCentredAtTheRegionsSizeUnlessStretched()
    {
        var sprite = fixture.Run(() =>
        {
            var sprite = Quad();
            var sheet = new SpriteSheet(Resources.LoadTextureS("draw_quad.png"));
            // Region 0 is the lime top right quarter, 2x2 texels, so at scale 2 it covers 4 units
            // centred on the origin: (±1.5) inside, (3, 3) outside.
            sheet.Regions.Add(new(2, 0, 2, 2, true));
            // Region 1, the blue bottom left quarter with the extra true flag, fills the whole
            // 8-unit quad and reaches (±3.5) and (3, 3).
            sheet.Regions.Add(new(0, 2, 2, 2, true, true));
            sprite.Renderer.Sprite = new CellSprite(sheet, 0);
            return sprite;
        });
        var (inside, outside) = (new Vector2[] { new(-1.5f, 1.5f), new(1.5f, -1.5f) }, new Vector2(3, 3));
        Assert.Equal([Color.Lime, Color.Lime], Colors(2, inside));
        Assert.NotEqual(Color.Lime, ColorAt(outside.X, outside.Y, 0));
        fixture.Run(() => ((CellSprite)sprite.Renderer.Sprite).Selection = 1);
        Assert.Equal([Color.Blue, Color.Blue, Color.Blue], Colors(2, new(-3.5f, 3.5f), new(3.5f, -3.5f), outside));
    }

    [Fact]
    public void BillboardFacesTheCameraUpright()
    {
        var sprite = fixture.Run(() =>
        {
            var sprite = Quad();
            // Turned 90° about y, the quad is edge-on to the camera and shows nothing at (-2, 2);
            // Billboard turns it to face the camera with red still at top left.
            sprite.Transform.Rotation = new Vector3(0, 90, 0);
            return sprite;
        });
        Assert.NotEqual(Color.Red, ColorAt(-2, 2));
        fixture.Run(() => sprite.Renderer.Billboard = true);
        Assert.Equal([Color.Red, Color.White], Colors(2, new(-2, 2), new(2, -2)));
    }

    [Fact]
    public void UISpritesArePlacedInPixelsFromTheBottomLeft()
    {
        fixture.Run(() =>
        {
            Camera();
            var sprite = Create<SpriteObject>(new Vector3(100, 100, 0));
            sprite.Renderer.Sprite = Sprite.Of(Engine.Graphics.CreateTextureS(10, 10, Color.Red));
            sprite.Renderer.TextureScaling = 2;
            sprite.Renderer.DrawType = DrawType.UI;
        });
        fixture.Frames(2);
        // The 10x10 texture at scale 2 spans 20 pixels, about 90 to 110 around (100, 100) from the
        // bottom left. Rows 371 and 388 are 109 and 92 from the bottom, so they are inside; x 112
        // and row 392 (88 from the bottom) fall outside.
        var colors = fixture.Run(() => BackBuffer(new(91, 371), new(108, 388), new(112, 380), new(100, 392)));
        Assert.Equal([Color.Red, Color.Red], colors[..2]);
        Assert.DoesNotContain(Color.Red, colors[2..]);
    }

    [Fact]
    public void HigherLayersAndOrdersAndLowerYSortedSpritesDrawOnTop()
    {
        var (red, green) = fixture.Run(() =>
        {
            Camera();
            var red = Create<SpriteObject>();
            red.Renderer.Sprite = Solid(Color.Red);
            red.Renderer.DrawLayer = DrawLayer.TransparentSprite;
            var green = Create<SpriteObject>();
            green.Renderer.Sprite = Solid(Color.Lime);
            green.Renderer.DrawLayer = DrawLayer.Sprite;
            return (red, green);
        });
        // TransparentSprite draws above Sprite, so red wins although both cover the origin.
        Assert.Equal(Color.Red, ColorAt(0, 0));
        // On the same layer, DrawOrder 1 puts green above red.
        fixture.Run(() => (green.Renderer.DrawLayer, green.Renderer.DrawOrder) = (DrawLayer.TransparentSprite, 1));
        Assert.Equal(Color.Lime, ColorAt(0, 0));
        fixture.Run(() =>
        {
            // On SpriteYSort the lower sprite draws on top: green at y 0 is lower than red at 0.2,
            // and moving red to -0.2 makes red the lower one.
            red.Renderer.DrawLayer = green.Renderer.DrawLayer = DrawLayer.SpriteYSort;
            red.Transform.Position = new Vector3(0, 0.2f, 0);
        });
        Assert.Equal(Color.Lime, ColorAt(0, 0.1f));
        fixture.Run(() => red.Transform.Position = new Vector3(0, -0.2f, 0));
        Assert.Equal(Color.Red, ColorAt(0, -0.1f));
        // Drawables that are not components have no position, and compare as equal.
        Assert.Equal(0, IDrawable.Comparer.Compare(new Unplaced(), new Unplaced()));
    }

    private class Unplaced : IDrawable
    {
        public DrawLayer DrawLayer => DrawLayer.ByDistance3D;
        public void Draw(IRenderSpan renderSpan) { }
    }

    /// <summary>
    /// Returns the object and its three sprites; "hit" shows red then green for 0.1 s each, and
    /// "idle" repeats blue.
    /// </summary>
    private (AnimatedObject, Sprite red, Sprite green, Sprite blue) Animated()
    {
        Camera();
        var sprite = Create<AnimatedObject>();
        sprite.AddComponent<Recorder>();
        var (red, green, blue) = (Solid(Color.Red, "red"), Solid(Color.Lime, "green"), Solid(Color.Blue, "blue"));
        sprite.Animator.TryAdd(Animation2D.Uniform("hit", 0.1f, red, green));
        sprite.Animator.TryAdd(new Animation2D("idle") { Repeat = true, KeyFrames = { new KeyFrame2D(blue, 0.1f) } });
        return (sprite, red, green, blue);
    }

    /// <summary>
    /// The sprites shown in the updates after the action, each with the game time it first showed.
    /// </summary>
    private List<(Sprite Sprite, float At)> Trace(AnimatedObject sprite, Action action, int frames)
    {
        // The action and the clearing happen in one Run, so no update comes between them and the
        // trace starts with what the action shows.
        var recorder = fixture.Run(() =>
        {
            action();
            var recorder = sprite.FindComponent<Recorder>();
            recorder.Sprites.Clear();
            return recorder;
        });
        fixture.Frames(frames);
        return fixture.Run(() => recorder.Sprites.ToList());
    }

    [Fact]
    public void AnimatorChangesTheSpriteWithTime()
    {
        fixture.Run(() => Animated().Item1.Animator.Play("hit", true));
        // Thirty reads, each in its own fixture call, must catch both the red and the lime frame
        // of the looping animation.
        var seen = Enumerable.Range(0, 30).Select(_ => ColorAt(0, 0, 0)).ToList();
        Assert.Contains(Color.Red, seen);
        Assert.Contains(Color.Lime, seen);
    }

    [Fact]
    public void OneShotAnimationShowsEachFrameThenReturnsToTheBaseAnimation()
    {
        var (sprite, red, green, blue) = fixture.Run(Animated);
        fixture.Run(() => sprite.Animator.BaseAnimation = "idle");
        fixture.Frames(2);
        // Without repeat, "hit" shows red and green once, then falls back to the base animation's
        // blue.
        var trace = Trace(sprite, () => sprite.Animator.Play("hit"), 30);
        Assert.Equal([red, green, blue], trace.Select(t => t.Sprite));
        // The gap between green's start and blue's start is how long green stayed: its 0.1 s
        // frame, within one frame step.
        Assert.InRange(trace[2].At - trace[1].At, 0.09f, 0.12f);
        // Once the one-shot ends, Animation is null even though idle is showing.
        Assert.Null(fixture.Run(() => sprite.Animator.Animation));
    }

    [Fact]
    public void RepeatingAnimationCyclesUntilFrozen()
    {
        var (sprite, red, green, _) = fixture.Run(Animated);
        // Names never added throw and leave the animation playing.
        Assert.Equal([red, green, red, green, red], Trace(sprite, () =>
        {
            sprite.Animator.Play("hit", true);
            Assert.Throws<KeyNotFoundException>(() => sprite.Animator.Play("walk", 0));
            Assert.Throws<KeyNotFoundException>(() => sprite.Animator.Play("walk"));
        }, 30).Select(t => t.Sprite).Take(5));
        // Frozen stops the frame changes, so only the sprite first seen after freezing is
        // recorded.
        Assert.Single(Trace(sprite, () => sprite.Animator.Frozen = true, 20));
    }

    [Fact]
    public void RectangleFillsItsSizeWithItsColourAndTexture()
    {
        var rectangle = fixture.Run(() =>
        {
            Camera();
            // MonoGame's starting culling, as in a scene that draws nothing but the rectangle.
            Engine.Graphics.Device.RasterizerState = RasterizerState.CullCounterClockwise;
            // Position is the bottom left corner: width 4 and height 2 from (-2, -1) cover -2 to 2
            // by -1 to 1, so (±1.9, ±0.9) are inside and (2.1, 0) and (0, 1.1) lie just outside.
            var rectangle = Create<Rectangle>(new Vector3(-2, -1, 0));
            rectangle.Width = 4;
            rectangle.Height = 2;
            rectangle.Color = Color.Lime;
            rectangle.FindComponent<Geometry2DRenderer>().Texture = Engine.Graphics.CreateTexture2D(1, 1);
            return rectangle;
        });
        var colors = Colors(2, new(-1.9f, -0.9f), new(1.9f, 0.9f), new(2.1f, 0), new(0, 1.1f));
        Assert.Equal([Color.Lime, Color.Lime], colors[..2]);
        Assert.DoesNotContain(Color.Lime, colors[2..]);
        // It draws through one effect, not a new one each frame.
        Assert.Same(fixture.Run(() => Frame.Shader), fixture.Run(() => Frame.Shader));
        fixture.Run(() =>
        {
            // Now 4 by 4 from (-2, -2) with a white tint, so draw_quad's quarters show unchanged
            // at (±1, ±1).
            rectangle.Transform.Position = new Vector3(-2, -2, 0);
            rectangle.Height = 4;
            rectangle.Color = Color.White;
            rectangle.FindComponent<Geometry2DRenderer>().Texture = Resources.LoadTexture("draw_quad.png");
        });
        Assert.Equal([Color.Red, Color.Lime, Color.Blue, Color.White], Colors(2, new(-1, 1), new(1, 1), new(-1, -1), new(1, -1)));
    }

    /// <summary>
    /// Draws a quad over the middle of the screen through the shader and reads the centre pixel.
    /// </summary>
    private static Color DrawCentre(ShaderPrincipal shader, Matrix? world = null)
    {
        // With identity view and projection, positions are in clip space: the quad at ±0.5 covers
        // the middle half of the screen each way, including pixel (400, 240).
        shader.View = shader.Projection = Matrix.Identity;
        shader.World = world ?? Matrix.Identity;
        var device = Engine.Graphics.Device;
        (device.RasterizerState, device.DepthStencilState, device.BlendState) = (RasterizerState.CullNone, DepthStencilState.None, BlendState.Opaque);
        var corners = new[] { new Vector3(-1, -1, 0), new(1, -1, 0), new(-1, 1, 0), new(1, 1, 0), new(-1, 1, 0), new(1, -1, 0) };
        Frame.SetVertexBuffer(VBO.Create(VertexPositionNormalTexture.VertexDeclaration,
            corners.Select(p => new VertexPositionNormalTexture(p * 0.5f, Vector3.UnitZ, Vector2.Zero)).ToArray()));
        Frame.Shader = shader;
        Frame.DrawElements(GLPrimitiveType.Triangles, 2);
        return BackBuffer(new Point(400, 240))[0];
    }

    [Fact]
    public void ShadersCompileAndTheirParametersReachTheGpu()
    {
        fixture.Run(() =>
        {
            var test = new TestShader(Engine.Graphics.Shaders.BasicShaderBytecode);
            // Shifted one unit right in clip space, the quad covers x 0.5 to 1.5, so the centre
            // pixel is not white.
            Assert.NotEqual(Color.White, DrawCentre(test, Matrix.CreateTranslation(1, 0, 0)));
            Assert.Equal(Color.White, DrawCentre(test));
            var basic = Engine.Graphics.Shaders.BasicShader;
            basic.SetBaseColor(Color.Lime);
            Assert.Equal(Color.Lime, DrawCentre(basic));
            var bsdf = Engine.Graphics.Shaders.BSDFShader;
            bsdf.SetBaseColor(Color.Red);
            Assert.Equal(Color.Red, DrawCentre(bsdf));
            Assert.Equal(Color.Blue, DrawCentre(new BeShader { DiffuseColor = new Vector3(0, 0, 1) }));
        });
    }

    [Fact]
    public void LightsColourLitSurfaces()
    {
        fixture.Run(() =>
        {
            var bsdf = Engine.Graphics.Shaders.BSDFShader;
            bsdf.LightingEnabled = true;
            bsdf.PrimaryLight.Enabled = false;
            bsdf.AmbientLight.Color = new Vector3(0, 1, 0);
            // With the primary light off, only the green ambient light reaches the surface, giving
            // lime.
            Assert.Equal(Color.Lime, DrawCentre(bsdf));
            var be = new BeShader { LightingEnabled = true, AmbientLightColor = Vector3.Zero, SpecularColor = Vector3.Zero };
            be.PrimaryLight.Enabled = true;
            // With ambient and specular zeroed, the red primary light alone colours the surface.
            be.PrimaryLight.Position = -Vector3.UnitZ;
            be.PrimaryLight.Color = new Vector3(1, 0, 0);
            Assert.Equal(Color.Red, DrawCentre(be));
        });
    }

    [Fact]
    public void ShaderExtensionsApplyOnlyToTheirShaderUntilCleared()
    {
        fixture.Run(() =>
        {
            var extension = new BSDFSpecularExtension { Material = null };
            var basic = Engine.Graphics.Shaders.BasicShader;
            // Not taken by the basic shader, so clearing looks for no parameter the shader lacks.
            Assert.Null(Record.Exception(() =>
            {
                basic.ApplyExtension(extension);
                basic.ClearExtensions();
            }));
            var bsdf = Engine.Graphics.Shaders.BSDFShader;
            bsdf.ApplyExtension(extension);
            Assert.True(bsdf.UseSpecular);
            bsdf.ClearExtensions();
            Assert.False(bsdf.UseSpecular);
        });
    }

    [Fact]
    public void GraphicsApiSizesTheWindowSyncsAndClearsToTheBackground()
    {
        try
        {
            fixture.Run(() =>
            {
                Engine.Graphics.Background = Color.Purple;
                Engine.Graphics.Settings.VSync = false;
                Quad();
                var ui = Create<SpriteObject>(new Vector3(100, 100, 0));
                (ui.Renderer.Sprite, ui.Renderer.TextureScaling, ui.Renderer.DrawType) = (Sprite.Of(Resources.LoadTextureS("draw_quad.png")), 5, DrawType.UI);
            });
            // The window goes from 800x480 to 640x640; finally restores the size, VSync and
            // background so later tests see the usual screen.
            fixture.Run(() => Engine.Graphics.SetWindowSize(640, 640));
            fixture.Frames(2);
            fixture.Run(() =>
            {
                Assert.Equal((640, 640), (Engine.Graphics.Width, Engine.Graphics.Height));
                Assert.Equal(PresentInterval.Immediate, Engine.Graphics.Device.PresentationParameters.PresentationInterval);
                // The scene keeps its proportions and the UI its pixels from the bottom left: the
                // quad's red corner at (-3.5, 3.5), the UI sprite's red quarter above and left of (100, 100).
                var corner = (int)(320 - 3.5f * Scale * 4 / 3);
                // (639, 639) is the bottom right pixel, beyond the quad, and shows the purple
                // background; (95, 535) is 105 pixels up from the bottom.
                Assert.Equal([Color.Purple, Color.Red, Color.Red], BackBuffer(new Point(639, 639), new(corner, corner), new(95, 535)));
            });
        }
        finally
        {
            fixture.Run(() =>
            {
                Engine.Graphics.Background = Color.CornflowerBlue;
                Engine.Graphics.Settings.VSync = true;
                Engine.Graphics.SetWindowSize(800, 480);
            });
        }
    }

    [Fact]
    public void GraphicsApiBuildsFilledTexturesVerticesAndEffects()
    {
        fixture.Run(() =>
        {
            var texture = Engine.Graphics.CreateTexture2D(4, 2, Color.Red);
            // With no colour given, CreateTextureS fills white, as the read-back below checks.
            var textureS = Engine.Graphics.CreateTextureS(2, 1, name: "draw");
            var pixels = new Color[8];
            texture.GetData(pixels);
            Assert.All(pixels, p => Assert.Equal(Color.Red, p));
            textureS.GetData(pixels, 0, 2);
            Assert.Equal([Color.White, Color.White], pixels[..2]);
            Assert.Equal("draw", textureS.Name);
            var vertex = Engine.Graphics.CreateVertices([new Vector2(1, 0.5f)], texture, Color.Blue)[0];
            // The texture coordinates follow u = x / width and v = 1 - y / height on the 4x2
            // texture: 1 / 4 = 0.25 and 1 - 0.5 / 2 = 0.75.
            Assert.Equal(new VertexPositionColorTexture(new Vector3(1, 0.5f, 0), Color.Blue, new Vector2(0.25f, 0.75f)), vertex);
            var camera = Camera().Camera;
            var effect = Engine.Graphics.CreateBasicEffect(camera);
            // The effect takes the camera's view and projection matrices.
            Assert.Equal((camera.ViewMatrix, camera.ProjectionMatrix), (effect.View, effect.Projection));
        });
    }
}
