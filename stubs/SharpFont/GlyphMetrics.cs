// Stand-in for the SharpFont FreeType binding, backed by StbTrueTypeSharp.

namespace SharpFont;

/// <summary>
/// The metrics of a loaded glyph, like FreeType's FT_Glyph_Metrics, in pixels at the face's size
/// (FreeType would give 26.6 fixed point).
/// </summary>
public sealed class GlyphMetrics(float horizontalAdvance)
{
    /// <summary>
    /// How far the pen moves right after this glyph, unrounded.
    /// </summary>
    public float HorizontalAdvance { get; } = horizontalAdvance;
}
