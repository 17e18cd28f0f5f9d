using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Text;

/// <summary>
/// One character of a <see cref="FontFace"/> at one size, placed relative to the pen, which sits on
/// the baseline in a y-up space; or a line break.
/// </summary>
public class FontGlyph
{
    /// <summary>
    /// White pixels whose alpha is the glyph's coverage, so the draw colour tints it. Blank glyphs
    /// and line breaks get a 1x1 transparent texture.
    /// </summary>
    public TextureS Texture { get; }

    public bool IsLineBreak { get; }

    /// <summary>
    /// Pixels from the pen to the texture's left edge.
    /// </summary>
    public float XOffset { get; }

    /// <summary>
    /// Pixels from the baseline up to the texture's bottom edge; negative for a descender such as 'g'.
    /// </summary>
    public float YOffset { get; }

    /// <summary>
    /// How far the pen moves right after this glyph, rounded to whole pixels.
    /// </summary>
    public float HorizontalAdvance { get; }

    /// <summary>
    /// The face's distance between baselines at this size; the renderer moves a line down by it.
    /// </summary>
    public float FullHeight { get; }

    /// <summary>
    /// Null draws the glyph in the renderer's colour (SimpleText.TextColor).
    /// </summary>
    public Color? Color { get; set; }

    internal FontGlyph(TextureS texture, bool isLineBreak, float xOffset, float yOffset, float horizontalAdvance,
        float fullHeight)
    {
        Texture = texture;
        IsLineBreak = isLineBreak;
        XOffset = xOffset;
        YOffset = yOffset;
        HorizontalAdvance = horizontalAdvance;
        FullHeight = fullHeight;
    }

    /// <summary>
    /// The cached glyph is shared by every span of its face and size, so each span position gets a
    /// copy and a colour set on one position stays there.
    /// </summary>
    internal FontGlyph Copy() => (FontGlyph)MemberwiseClone();
}
