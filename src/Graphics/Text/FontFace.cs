using Lycoris.Core;
using Microsoft.Xna.Framework;
using SharpFont;

namespace Lycoris.Graphics.Text;

/// <summary>
/// A font at one pixel size. Faces loaded from the same file share one <see cref="SharpFont.Face"/>
/// but each keeps its own size and its own glyph cache in <see cref="Fonts"/>.
/// </summary>
public class FontFace
{
    /// <summary>
    /// Fonts creates a face's glyph table for its size when it registers the face, so a face must
    /// start at a non-zero size.
    /// </summary>
    private const int DefaultSize = 16;

    private int size = DefaultSize;
    private TextureS? emptyTexture;

    public Face Face { get; }

    /// <summary>
    /// Raised with (face, old size, new size) when <see cref="Size"/> changes.
    /// </summary>
    public event Action<FontFace, int, int>? OnSizeChange;

    /// <summary>
    /// The em size in pixels.
    /// </summary>
    public int Size
    {
        get => size;
        set
        {
            if (size == value)
                return;
            var oldSize = size;
            size = value;
            OnSizeChange?.Invoke(this, oldSize, value);
        }
    }

    /// <summary>
    /// Created lazily, because it needs the graphics device.
    /// </summary>
    private TextureS EmptyTexture => emptyTexture ??= Engine.Graphics.CreateTextureS(1, 1, Color.Transparent);

    private float LineHeight => MathF.Round(Face.Height * size / (float)Face.UnitsPerEM);

    internal FontFace(Face face)
    {
        Face = face;
    }

    /// <summary>
    /// Creates a registered face of the same font at the same size.
    /// </summary>
    public FontFace New()
    {
        var face = Fonts.New(this);
        face.Size = Size;
        return face;
    }

    /// <summary>
    /// One glyph per char of <paramref name="text"/>; '\n' gives a line break. Each char is
    /// rasterised once per size and then taken from the cache in <see cref="Fonts"/>.
    /// </summary>
    public GlyphSpan CreateGlyphSpan(string text)
    {
        var glyphs = new FontGlyph[text.Length];
        for (var i = 0; i < text.Length; i++)
        {
            var character = text[i];
            glyphs[i] = character == '\n'
                ? new FontGlyph(EmptyTexture, true, 0, 0, 0, LineHeight)
                : (Fonts.GetGlyph(this, character) ?? Rasterize(character)).Copy();
        }

        // LineHeight already holds the font's line gap, so no extra line spacing is added.
        return new GlyphSpan(glyphs);
    }

    private FontGlyph Rasterize(char character)
    {
        // The SharpFont face is shared with other sizes, so its size is set before every load.
        Face.SetPixelSizes(0, (uint)size);
        Face.LoadChar(character);
        var slot = Face.Glyph;
        var bitmap = slot.Bitmap;
        var texture = EmptyTexture;
        if (bitmap.Width > 0 && bitmap.Rows > 0)
        {
            // White with the coverage as alpha; the renderer blends non-premultiplied.
            var pixels = new Color[bitmap.Width * bitmap.Rows];
            for (var i = 0; i < pixels.Length; i++)
                pixels[i] = Color.White with { A = bitmap.BufferData[i] };
            texture = TextureS.Create(Engine.Graphics, new(bitmap.Width, bitmap.Rows), pixels);
        }

        // The texture's bottom edge lies Rows below its top row, which is BitmapTop above the
        // baseline. Whole-pixel advances keep every glyph's texels on screen pixels.
        var glyph = new FontGlyph(texture, false, slot.BitmapLeft, slot.BitmapTop - bitmap.Rows,
            MathF.Round(slot.Metrics.HorizontalAdvance), LineHeight);
        Fonts.RegisterGlyph(this, character, glyph);
        return glyph;
    }
}
