// Stand-in for the SharpFont FreeType binding, backed by StbTrueTypeSharp.

namespace SharpFont;

/// <summary>
/// An 8-bit coverage bitmap, like FreeType's FT_Bitmap in gray mode: 0 is empty, 255 fully
/// covered. Rows run top to bottom and are packed, so the pitch equals <see cref="Width"/>.
/// </summary>
public sealed class FTBitmap(int width, int rows)
{
    public int Width { get; } = width;
    public int Rows { get; } = rows;
    public byte[] BufferData { get; } = new byte[width * rows];
}
