/*
 * Draws a GlyphSpan one glyph texture at a time. A pen moves right by each glyph's advance plus
 * the span's spacing, and at a line break it returns to x 0 and moves down by the line spacing
 * plus the tallest glyph on the line.
 */
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Text
{
    public class GlyphRenderer : TextureRenderer
    {
        /// <summary>
        /// Starts as an empty span, so Draw draws nothing until glyphs are assigned.
        /// </summary>
        public GlyphSpan Glyphs = new(default!);
        
        public override void Draw(IRenderSpan renderSpan)
        {
            EnsureShader(renderSpan);
            float x = 0;
            float y = 0;
            float fullHeight = 0;
            for (int i = 0; i < Glyphs.Length; ++i)
            {
                var glyph = Glyphs[i];
                if (!glyph.IsLineBreak)
                {
                    Texture = glyph.Texture;
                    // Texture and scaling are reassigned for every glyph because the renderer
                    // draws through its single current texture.
                    TextureScaling = GlyphSpan.ArtificialScaling;
                    DrawTexture(x + glyph.XOffset, y + glyph.YOffset, glyph.Color);
                    x += glyph.HorizontalAdvance + Glyphs.Spacing;
                    // Tracks the tallest glyph on the current line for the next line break.
                    fullHeight = Math.Max(glyph.FullHeight, fullHeight);
                }
                else
                {
                    // y decreases, so each new line is drawn lower in a y-up space. The break's own
                    // height keeps an empty line from collapsing.
                    y -= Glyphs.LineSpacing + Math.Max(fullHeight, glyph.FullHeight);
                    // Example: with LineSpacing 4 and a tallest glyph of 20, y becomes -24 and the
                    // next line starts at x 0.
                    x = 0;
                    fullHeight = 0;
                }
            }
        }
    }
}
