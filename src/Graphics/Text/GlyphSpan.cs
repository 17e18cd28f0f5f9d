namespace Lycoris.Graphics.Text
{
    /// <summary>
    /// A lightweight read-only list of glyphs
    /// with their spacing and line spacing.
    /// </summary>
    public class GlyphSpan
    {
        /// <summary>
        /// The array is never copied, so changing an element's Color through the indexer changes
        /// what the renderer draws.
        /// </summary>
        private readonly FontGlyph[] glyphs;
        public readonly float Spacing;
        public readonly float LineSpacing;
        public readonly int Length;

        /// <summary>
        /// To account for the fact that glyphs are vector shapes
        /// (so we enlarge the pixels during rasterization, but then
        /// the glyph will appear distorted, so it needs to be shrunken).
        /// </summary>
        public const float ArtificialScaling = 1f;

        /// <summary>
        /// Spacing is added after every glyph, and LineSpacing after every line break. A null array
        /// gives an empty span with Length 0.
        /// </summary>
        public GlyphSpan(FontGlyph[]? glyphs = null, int spacing = 0, int lineSpacing = 0)
        {
            this.glyphs = glyphs ?? Array.Empty<FontGlyph>();
            Length = this.glyphs.Length;
            Spacing = spacing;
            LineSpacing = lineSpacing;
        }

        public FontGlyph this[int index]
        {
            get => glyphs[index];
        }
    }
}
