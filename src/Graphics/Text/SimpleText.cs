/*
 * A game object that turns a string into glyphs for its GlyphRenderer using the current FontFace.
 * Changing the text, the face or the face's size rebuilds the glyph span. The object stays
 * subscribed to the current face's OnSizeChange from the time the face is set until it is replaced
 * or the object is destroyed.
 */
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Discovery;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics.Text;

/// <summary>
/// A simple text object with information like text color, size, etc...
/// </summary>
public class SimpleText : GameObject
{
    [AutoAttached]
    public GlyphRenderer Renderer = null!;
    private FontFace fontFace = null!;
    private string value = null!;

    public FontFace FontFace
    {
        get => fontFace;
        set => SetFontFace(value);
    }

    public Color TextColor
    {
        get => Renderer.Color;
        set => Renderer.Color = value;
    }

    [ShowInUI]
    public int FontSize
    {
        get => FontFace.Size;
        set => FontFace.Size = value;
    }

    [ShowInUI(PropertyHint.Editable)]
    public string Value
    {
        get => value;
        set => SetValue(value);
    }

    public SimpleText()
    {
        SetFontFace(Fonts.DefaultFace);
    }

    public void SetValue(string text)
    {
        // Rebuilds only when the text actually changes, so setting the same string again keeps any
        // per-glyph colours.
        if (value != text)
            Renderer.Glyphs = FontFace.CreateGlyphSpan(text);
        value = text;
    }

    public void SetFontFace(FontFace fontFace)
    {
        // Unsubscribes from the old face so its size changes no longer rebuild this text.
        if (this.fontFace != null)
            this.fontFace.OnSizeChange -= HandleFontSizeChange;
        this.fontFace = fontFace;
        this.fontFace.OnSizeChange += HandleFontSizeChange;
        // Re-renders the current text in the new face.
        HandleFontSizeChange(fontFace, 0, 0);
    }

    /// <summary>
    /// Detaches from the face so it stops calling into a destroyed object.
    /// </summary>
    public override void OnDestroy()
    {
        fontFace.OnSizeChange -= HandleFontSizeChange;
    }

    /// <summary>
    /// Changes one glyph in place; the colour is lost when the span is rebuilt by new text or a
    /// size change.
    /// </summary>
    public void SetGlyphColor(int glyphIndex, Color color)
    {
        Renderer.Glyphs[glyphIndex].Color = color;
    }

    /// <summary>
    /// Arguments are ignored. While value is still null, as during construction, Renderer is not
    /// touched.
    /// </summary>
    private void HandleFontSizeChange(FontFace _, int __, int ___)
    {
        if (value != null)
            Renderer.Glyphs = FontFace.CreateGlyphSpan(value);
    }
}
