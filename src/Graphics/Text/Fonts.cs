using System.Runtime.CompilerServices;
using Lycoris.Core;
using SharpFont;

namespace Lycoris.Graphics.Text;

/// <summary>
/// Stores all currently loaded fonts. Provides methods to load more fonts.
/// </summary>
public static class Fonts
{
    private static readonly Library Library = new();
    private static readonly Dictionary<string, Face>
        LoadedFonts = new();
    private static readonly FontRegistry Registry = new();
    /// <summary>
    /// Static initialisers run in textual order, so Library and Registry must be declared above
    /// this line; Load uses both while the class is being initialised.
    /// </summary>
    private static readonly FontFace Arial = Load("Arial.ttf");

    /// <summary>
    /// Each read registers a fresh face that shares Arial's loaded font data, so changing one
    /// caller's size never resizes another's.
    /// </summary>
    public static FontFace DefaultFace => Arial.New();

    /// <summary>
    /// Loads a font from the given path if it doesn't exist and returns the new <see cref="FontFace"/> to access its glyphs and other data. 
    /// </summary>
    public static FontFace Load(string path)
    {
        // LoadFont caches by path, so loading one file twice reuses the same Face and only the
        // wrapping FontFace is new.
        var font = new FontFace(LoadFont(path));
        Registry.RegisterFontFace(font);
        return font;
    }

    /// <summary>
    /// Creates a new font face with the same properties.
    /// </summary>
    public static FontFace New(FontFace fontFace)
    {
        var font = new FontFace(fontFace.Face);
        Registry.RegisterFontFace(font);
        return font;
    }

    /// <summary>
    /// Returns the generated <see cref="FontGlyph"/> of the given character and font face. If the particular glyph is not yet created, it returns null.
    /// </summary>
    public static FontGlyph? GetGlyph(FontFace fontFace, char character)
    {
        return Registry.GetGlyph(fontFace, character);
    }

    /// <summary>
    /// Registers a <see cref="FontGlyph"/> using the given character and <see cref="FontFace"/>.
    /// </summary>
    internal static void RegisterGlyph(FontFace fontFace, char character, FontGlyph glyph)
    {
        Registry.RegisterGlyph(fontFace, character, glyph);
    }

    private static Face LoadFont(string path)
    {
        // The cache key is the path string as given, so two spellings of the same file load it
        // twice.
        if (LoadedFonts.TryGetValue(path, out var font))
            return font;
        font = new Face(Library, Resources.LoadBytes(path), 0);
        LoadedFonts[path] = font;
        return font;
    }

    private sealed class FontRegistry
    {
        private class RegistryEntry
        {
            // Note: The use of an int as a key to the glyph registry instead of a FontFace: All equal faces SHOULD be merged together, and we pass
            // by reference, so we shouldn't see any duplicity problems. However, this causes issues when serializing the registry entries dictionary.
            // The _only_ issue with the use of a font size as key is that two different fonts could have a size overlap. This would mean we would share
            // the glyph registry of both fonts. This issue could be resolved by using a FontFace string identifier as a key and passing it around instead.
            // However, this would flood memory due to passing string by value of its string identifier... Maybe a middle ground, like fontface hashing, although its as 
            // intensive a string hash since almost all FontFace properties are gonna be hashed and merged together (i.e. effectively a fontface['ID']). I'm not sure.
            internal Dictionary<int, Dictionary<char, FontGlyph>> GlyphRegistry = new();
            internal Dictionary<int, int> UsageTracker = new();
        }

        // Held weakly, so a face nobody uses any more leaves the registry with its glyphs.
        private readonly ConditionalWeakTable<FontFace, RegistryEntry> register = new();

        internal FontGlyph? GetGlyph(FontFace fontFace, char character)
        {
            if (!register.TryGetValue(fontFace, out var entry))
                return null;
            // A null from here means the glyph has not been rasterised at this size yet, not that
            // the character is missing from the font.
            if (!entry.GlyphRegistry.TryGetValue(fontFace.Size, out var glyphs))
                return null;
            return glyphs.GetValueOrDefault(character);
        }

        internal void RegisterGlyph(FontFace fontFace, char character, FontGlyph glyph)
        {
            // This throws if the face was never registered or its size has no table;
            // RegisterFontFace and HandleFontSizeChange create both, so register faces through
            // Load or New first.
            register.GetOrCreateValue(fontFace).GlyphRegistry[fontFace.Size][character] = glyph;
        }

        internal void RegisterFontFace(FontFace face)
        {
            // The handler is attached on every call, so registering the same face twice makes each
            // size change count twice.
            face.OnSizeChange += HandleFontSizeChange;
            if (!register.TryGetValue(face, out _))
                register.Add(face, new RegistryEntry());
            // Treating the starting size as a change from 0 gives the first size a usage count and
            // an empty glyph table. Size 0 itself clamps to a count of zero below.
            HandleFontSizeChange(face, 0, face.Size);
        }

        private void HandleFontSizeChange(FontFace font, int oldSize, int newSize)
        {
            if (oldSize == newSize)
                return;
            var entry = register.GetOrCreateValue(font);
            // The usage count is per size, not per face. With two faces at size 12 the count is 2,
            // so one of them moving to 14 keeps the size-12 glyphs for the other.
            var count = entry.UsageTracker.GetValueOrDefault(oldSize);
            count = Math.Max(count - 1, 0);
            entry.UsageTracker[oldSize] = count;
            // Cached glyphs for a size are dropped once no registered face uses it. Clamping at
            // zero keeps a size that was never counted from going negative.
            if (count == 0)
                entry.GlyphRegistry.Remove(oldSize);

            entry.UsageTracker[newSize] = entry.UsageTracker.GetValueOrDefault(newSize) + 1;
            if (!entry.GlyphRegistry.ContainsKey(newSize))
                entry.GlyphRegistry[newSize] = new();
        }
    }
}
