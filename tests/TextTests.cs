/*
 * Renders SimpleText objects, reads the back buffer, and measures the coloured pixels to check
 * text placement, size, line breaks and per-glyph colours. It also checks the Fonts glyph cache
 * for each face and size. Each test gets its own camera in the constructor, which restores the
 * previous camera in Dispose and destroys every text object created through Text.
 */
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics.Text;
using Microsoft.Xna.Framework;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public sealed class TextTests : IDisposable
{
    private const string MonoFont = "text_NotoMono-Regular.ttf";
    /// <summary>
    /// Ink and Paint differ far more than Scan's tolerance of 30, so each scan counts only one of
    /// them.
    /// </summary>
    private static readonly Color Ink = new(240, 20, 20);
    private static readonly Color Paint = new(20, 240, 20);

    private readonly EngineFixture fixture;
    private readonly Camera previous;
    private readonly TextCamera camera;
    private readonly List<GameObject> created = new();

    /// <summary>
    /// A new instance is made for each test, so every test sets up and removes its own camera.
    /// </summary>
    public TextTests(EngineFixture fixture)
    {
        this.fixture = fixture;
        (previous, camera) = fixture.Run(() =>
        {
            var current = Engine.Cameras.Current;
            var ownCamera = GameObject.Create<TextCamera>();
            // At this distance one world unit is one pixel of the 480-pixel-high back buffer.
            ownCamera.Transform.Position = new Vector3(0, 0, 240 / MathF.Tan(MathHelper.ToRadians(40)));
            Engine.Cameras.Current = ownCamera.Camera;
            return (current, ownCamera);
        });
    }

    public void Dispose() => fixture.Run(() =>
    {
        created.ForEach(GameObject.Destroy);
        GameObject.Destroy(camera);
        Engine.Cameras.Current = previous;
    });

    [Fact]
    public void SimpleText_ShowsTheStringInTextColor_LargerAtALargerFontSize()
    {
        var text = Text("Lycoris");
        var small = Scan(Ink);
        fixture.Run(() => text.FontSize = 40);
        var large = Scan(Ink);

        // At the default size the text starts at X 398 to 404 and lies between rows 226 and 246.
        Assert.InRange(small.Left, 398, 404);
        Assert.InRange(small.Bottom, 241, 246);
        Assert.InRange(small.Top, 226, 232);
        // Going from the default size 16 to 40 scales each side by 2.5, so the inked area grows
        // well beyond four times.
        Assert.True(large.Count > 4 * small.Count, $"{small.Count} -> {large.Count}");
        Assert.True(large.Right - large.Left > 2 * (small.Right - small.Left));
    }

    [Fact]
    public void Fonts_KeepGlyphTablesPerFaceAndSize()
    {
        fixture.Run(() =>
        {
            var face = Fonts.DefaultFace;
            var other = Fonts.DefaultFace;
            // Glyphs are cached per face object: none before the first span, and none for a second
            // face even though it comes from the same DefaultFace getter.
            Assert.Null(Fonts.GetGlyph(face, 'A'));
            var span = face.CreateGlyphSpan("AA");
            var cached = Fonts.GetGlyph(face, 'A');
            Assert.Same(cached!.Texture, span[1].Texture);
            Assert.Null(Fonts.GetGlyph(other, 'A'));

            other.Size = 40;
            Assert.Equal(16, face.Size);
            face.Size = 32;
            // A new size starts an empty table, and going back to 16 also finds nothing, so the
            // old table is not kept.
            Assert.Null(Fonts.GetGlyph(face, 'A'));
            Assert.True(face.CreateGlyphSpan("A")[0].Texture.Height > cached.Texture.Height * 3 / 2);
            Assert.NotNull(Fonts.GetGlyph(face, 'A'));
            face.Size = 16;
            Assert.Null(Fonts.GetGlyph(face, 'A'));

            // Loading the same font file twice gives the same face.
            Assert.Same(Fonts.Load(MonoFont).Face, Fonts.Load(MonoFont).Face);
        });
        // A face nobody holds any more is not kept alive by the registry.
        var unused = fixture.Run(() => new WeakReference(Fonts.DefaultFace));
        GC.Collect();
        Assert.False(unused.IsAlive);
    }

    [Fact]
    public void SimpleText_ReRendersOnSizeAndFaceChanges()
    {
        var text = Text("iW");
        fixture.Run(() =>
        {
            // Index 1 is 'W'; at size 32 its texture must be more than 1.5 times taller.
            var small = text.Renderer.Glyphs[1].Texture.Height;
            text.FontSize = 32;
            Assert.True(text.Renderer.Glyphs[1].Texture.Height > small * 3 / 2);

            var arial = text.FontFace;
            // The first face gives 'i' and 'W' different advances; the mono font gives them equal
            // advances.
            Assert.NotEqual(text.Renderer.Glyphs[0].HorizontalAdvance, text.Renderer.Glyphs[1].HorizontalAdvance);
            text.FontFace = Fonts.Load(MonoFont);
            Assert.Equal(text.Renderer.Glyphs[0].HorizontalAdvance, text.Renderer.Glyphs[1].HorizontalAdvance);

            var glyphs = text.Renderer.Glyphs;
            arial.Size = 50;
            // Resizing a face the text no longer uses leaves its glyph list untouched.
            Assert.Same(glyphs, text.Renderer.Glyphs);
        });
    }

    [Fact]
    public void LineBreak_StartsANewLineBelow_AndAnEmptyLineKeepsItsHeight()
    {
        var text = Text("H");
        var one = Scan(Ink);
        var lineHeight = fixture.Run(() =>
        {
            text.Value = "H\nH";
            // The line height is taken from the full height of the second glyph.
            return (int)text.Renderer.Glyphs[1].FullHeight;
        });
        var two = Scan(Ink);
        fixture.Run(() => text.Value = "H\n\nH");
        var three = Scan(Ink);

        // The second line shares the first's horizontal extent and top, doubles the ink, and moves
        // the bottom down by one line height; an empty line adds one more.
        Assert.Equal((one.Left, one.Right, one.Top), (two.Left, two.Right, two.Top));
        Assert.Equal(2 * one.Count, two.Count);
        Assert.Equal(one.Bottom + lineHeight, two.Bottom);
        Assert.Equal(two.Bottom + lineHeight, three.Bottom);
    }

    [Fact]
    public void SetGlyphColor_ColorsOneGlyph_UntilTheTextChanges()
    {
        var text = Text("HH");
        fixture.Run(() => text.SetGlyphColor(1, Paint));
        var ink = Scan(Ink);
        var paint = Scan(Paint);

        Assert.NotEqual(0, ink.Count);
        // The painted second 'H' has about as many pixels as the inked first and lies entirely to
        // its right.
        Assert.InRange(paint.Count, ink.Count / 2, ink.Count * 2);
        Assert.True(paint.Left > ink.Right);
        fixture.Run(() =>
        {
            // Setting the same value keeps the glyph colour; a different value clears it.
            text.Value = "HH";
            Assert.Equal(Paint, text.Renderer.Glyphs[1].Color);
            text.Value = "HI";
            Assert.Null(text.Renderer.Glyphs[1].Color);
        });
    }

    private SimpleText Text(string value) => fixture.Run(() =>
    {
        var text = GameObject.Create<SimpleText>();
        created.Add(text);
        text.TextColor = Ink;
        text.Value = value;
        return text;
    });

    /// <summary>
    /// Lets the scene draw, then counts the back buffer's pixels near the colour and bounds them
    /// (Bottom is the lowest row, inclusive).
    /// </summary>
    private (int Count, int Left, int Right, int Top, int Bottom) Scan(Color color)
    {
        // Two frames let the latest changes reach the back buffer before it is read.
        fixture.Frames(2);
        return fixture.Run(() =>
        {
            var parameters = Engine.Graphics.Device.PresentationParameters;
            var width = parameters.BackBufferWidth;
            var pixels = new Color[width * parameters.BackBufferHeight];
            Engine.Graphics.Device.GetBackBufferData(pixels);
            (int Count, int Left, int Right, int Top, int Bottom) box = (0, int.MaxValue, -1, int.MaxValue, -1);
            for (var i = 0; i < pixels.Length; i++)
            {
                var pixel = pixels[i];
                // Pixels are matched by the summed channel difference, so antialiased edges that
                // fade past 30 are left out.
                if (Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B) > 30)
                    continue;
                // The buffer is row-major, so the index divides into column and row by the width.
                var (x, y) = (i % width, i / width);
                box = (box.Count + 1, Math.Min(box.Left, x), Math.Max(box.Right, x), Math.Min(box.Top, y),
                    Math.Max(box.Bottom, y));
            }

            return box;
        });
    }

    public class TextCamera : GameObject
    {
        [AutoAttached] public Camera Camera = null!;
    }
}
