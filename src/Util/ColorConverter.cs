/*
 * Converts colors among XNA, System.Drawing and console forms. The XNA conversions copy all four
 * channels, reordering them to suit each constructor. The console conversions map the 16
 * ConsoleColor values one-to-one onto named System.Drawing colors, so a console color survives a
 * round trip.
 */
using System.Drawing;

namespace Lycoris.Util;

public static class ColorConverter
{
    public static Color ToSystemDrawing(this Microsoft.Xna.Framework.Color color)
    {
        return Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static Color ToSystemDrawing(this ConsoleColor consoleColor)
    {
        // DarkYellow maps to DarkKhaki because System.Drawing has no DarkYellow, and
        // ToConsoleColor maps it back. Undefined enum values throw.
        return consoleColor switch
        {
            ConsoleColor.Black => Color.Black,
            ConsoleColor.DarkBlue => Color.DarkBlue,
            ConsoleColor.DarkGreen => Color.DarkGreen,
            ConsoleColor.DarkCyan => Color.DarkCyan,
            ConsoleColor.DarkRed => Color.DarkRed,
            ConsoleColor.DarkMagenta => Color.DarkMagenta,
            ConsoleColor.DarkYellow => Color.DarkKhaki,
            ConsoleColor.Gray => Color.Gray,
            ConsoleColor.DarkGray => Color.DarkGray,
            ConsoleColor.Blue => Color.Blue,
            ConsoleColor.Green => Color.Green,
            ConsoleColor.Cyan => Color.Cyan,
            ConsoleColor.Red => Color.Red,
            ConsoleColor.Magenta => Color.Magenta,
            ConsoleColor.Yellow => Color.Yellow,
            ConsoleColor.White => Color.White,
            _ => throw new ArgumentOutOfRangeException(nameof(consoleColor), consoleColor, null)
        };
    }

    public static Microsoft.Xna.Framework.Color ToXna(this Color color)
    {
        return new Microsoft.Xna.Framework.Color(color.R, color.G, color.B, color.A);
    }

    public static ConsoleColor ToConsoleColor(this Color color)
    {
        // Equality on System.Drawing.Color also compares whether a color is a named one, so only
        // these named colors match; a color built by FromArgb with the same channels as Red is not
        // equal to Color.Red.
        if (color == Color.Black) return ConsoleColor.Black;
        if (color == Color.DarkBlue) return ConsoleColor.DarkBlue;
        if (color == Color.DarkGreen) return ConsoleColor.DarkGreen;
        if (color == Color.DarkCyan) return ConsoleColor.DarkCyan;
        if (color == Color.DarkRed) return ConsoleColor.DarkRed;
        if (color == Color.DarkMagenta) return ConsoleColor.DarkMagenta;
        if (color == Color.DarkKhaki) return ConsoleColor.DarkYellow;
        if (color == Color.Gray) return ConsoleColor.Gray;
        if (color == Color.DarkGray) return ConsoleColor.DarkGray;
        if (color == Color.Blue) return ConsoleColor.Blue;
        if (color == Color.Green) return ConsoleColor.Green;
        if (color == Color.Cyan) return ConsoleColor.Cyan;
        if (color == Color.Red) return ConsoleColor.Red;
        if (color == Color.Magenta) return ConsoleColor.Magenta;
        if (color == Color.Yellow) return ConsoleColor.Yellow;
        if (color == Color.White) return ConsoleColor.White;

        // Every unmatched color becomes Gray, including any result of ToSystemDrawing on an XNA
        // color.
        return ConsoleColor.Gray;
    }
}
