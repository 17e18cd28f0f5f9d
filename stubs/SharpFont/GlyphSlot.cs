// Stand-in for the SharpFont FreeType binding, backed by StbTrueTypeSharp.

namespace SharpFont;

/// <summary>
/// A loaded and rendered glyph, like FreeType's FT_GlyphSlot: its bitmap, where the bitmap sits
/// relative to the pen on the baseline, and its metrics.
/// </summary>
public sealed class GlyphSlot(FTBitmap bitmap, int bitmapLeft, int bitmapTop, GlyphMetrics metrics)
{
    public FTBitmap Bitmap { get; } = bitmap;

    /// <summary>
    /// Pixels from the pen position to the bitmap's left column.
    /// </summary>
    public int BitmapLeft { get; } = bitmapLeft;

    /// <summary>
    /// Pixels from the baseline up to the bitmap's top row; the rows below the baseline are
    /// those past this count.
    /// </summary>
    public int BitmapTop { get; } = bitmapTop;

    public GlyphMetrics Metrics { get; } = metrics;
}
