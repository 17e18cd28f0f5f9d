// Stand-in for the SharpFont FreeType binding, backed by StbTrueTypeSharp.

using System;
using static StbTrueTypeSharp.StbTrueType;

namespace SharpFont;

/// <summary>
/// One face of a TrueType/OpenType font file, like FreeType's FT_Face: its line metrics in font
/// units, a pixel size set by <see cref="SetPixelSizes"/>, and the <see cref="Glyph"/> slot that
/// <see cref="LoadChar"/> fills.
/// </summary>
public sealed unsafe class Face
{
    /// <summary>
    /// stb_truetype keeps a pointer into the font data, so the bytes are copied to the pinned object
    /// heap, where they never move, and live as long as the face.
    /// </summary>
    private readonly byte[] data;
    private readonly stbtt_fontinfo info = new();
    private float scaleX, scaleY;

    /// <summary>
    /// The distance between two baselines (ascender - descender + line gap), in font units.
    /// </summary>
    public short Height { get; }

    /// <summary>
    /// Font units per em; a pixel size of N maps one em to N pixels.
    /// </summary>
    public ushort UnitsPerEM { get; }

    /// <summary>
    /// The glyph last loaded by <see cref="LoadChar"/>; empty until then.
    /// </summary>
    public GlyphSlot Glyph { get; private set; } = new(new FTBitmap(0, 0), 0, 0, new GlyphMetrics(0));

    /// <summary>
    /// Opens face <paramref name="faceIndex"/> of the font file in <paramref name="file"/> (0 for a
    /// plain .ttf; collections hold more). Throws ArgumentException if the data is not such a font.
    /// </summary>
    public Face(Library library, byte[] file, int faceIndex)
    {
        data = GC.AllocateUninitializedArray<byte>(file.Length, pinned: true);
        file.CopyTo(data, 0);
        fixed (byte* font = data)
        {
            var offset = stbtt_GetFontOffsetForIndex(font, faceIndex);
            if (offset < 0 || stbtt_InitFont(info, font, offset) == 0)
                throw new ArgumentException($"The data holds no font face {faceIndex}.", nameof(file));
        }

        int ascent, descent, lineGap;
        stbtt_GetFontVMetrics(info, &ascent, &descent, &lineGap);
        Height = (short)(ascent - descent + lineGap);
        // The scale for a 1-pixel em is 1 / unitsPerEm.
        UnitsPerEM = (ushort)MathF.Round(1 / stbtt_ScaleForMappingEmToPixels(info, 1));
    }

    /// <summary>
    /// Sets the em size in pixels that <see cref="LoadChar"/> renders at. As in FreeType, a width of
    /// 0 takes the height.
    /// </summary>
    public void SetPixelSizes(uint width, uint height)
    {
        scaleY = stbtt_ScaleForMappingEmToPixels(info, height);
        scaleX = width == 0 ? scaleY : stbtt_ScaleForMappingEmToPixels(info, width);
    }

    /// <summary>
    /// Loads the glyph of a Unicode character and renders it into an 8-bit coverage bitmap in
    /// <see cref="Glyph"/> (FreeType's LoadChar with the render flag). A character the font lacks
    /// gets glyph 0, the font's missing-glyph box.
    /// </summary>
    public void LoadChar(uint charCode)
    {
        var index = stbtt_FindGlyphIndex(info, (int)charCode);
        int advance, leftBearing, x0, y0, x1, y1;
        stbtt_GetGlyphHMetrics(info, index, &advance, &leftBearing);
        // The box is in pixels with y down, so y0 is the top row, measured from the baseline.
        stbtt_GetGlyphBitmapBox(info, index, scaleX, scaleY, &x0, &y0, &x1, &y1);
        var bitmap = new FTBitmap(x1 - x0, y1 - y0);
        // A glyph without an outline, such as a space, has an empty box and nothing to render.
        if (bitmap.Width > 0 && bitmap.Rows > 0)
        {
            fixed (byte* pixels = bitmap.BufferData)
                stbtt_MakeGlyphBitmap(info, pixels, bitmap.Width, bitmap.Rows, bitmap.Width, scaleX, scaleY, index);
        }

        Glyph = new GlyphSlot(bitmap, x0, -y0, new GlyphMetrics(advance * scaleX));
    }
}
