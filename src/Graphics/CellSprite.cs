/*
 * Shows one region of a SpriteSheet, picked by index. Apply passes that region to the renderer as
 * its override mask. Equality and hashing use the sheet and the selected index.
 */
using Lycoris.Core;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

public class CellSprite(SpriteSheet spriteSheet) : Sprite
{
	public SpriteSheet SpriteSheet = spriteSheet;
	private int selection;
	private string? name;

	public override TextureS BaseTexture => SpriteSheet.Texture;

	public override string Name
	{
		// With no set name this reads like "tex (3)" from the texture name and selection.
		get => name ?? $"{BaseTexture.Name} ({Selection})";
		set => name = value;
	}

	public override string? Path => SpriteSheet.Path;
	public override Size Size => Region.Size;

	/// <summary>
	/// Stays 0 when the sheet has no regions.
	/// </summary>
	public int MaxSelection => Math.Max(SpriteSheet.Regions.Count - 1, 0);

	public int Selection {
		get => selection;
		set => SetSelection(value);
	}

	/// <summary>
	/// An index past the region list, such as 0 on an empty sheet, yields a mask over the whole
	/// texture.
	/// </summary>
	public TextureMask Region {
		get {
			if (Selection < SpriteSheet.Regions.Count)
				return SpriteSheet.Regions[Selection];
			return new TextureMask
			{
				Width = SpriteSheet.Texture.Width,
				Height = SpriteSheet.Texture.Height
			};
		}
	}

	public CellSprite(SpriteSheet sheet, int selection) : this(sheet)
	{
		Selection = selection;
	}

	internal override void Apply(SpriteRenderer renderer)
	{
		base.Apply(renderer);
		renderer.OverrideMask = Region;
	}

	public void SetSelection(int selection)
	{
		// Throws only when the index is out of range, the sheet has regions and the index isn't 0;
		// 0 always passes, and any value passes on an empty sheet.
		if ((selection >= SpriteSheet.Regions.Count || selection < 0) &&
		    SpriteSheet.Regions.Count != 0 && selection != 0)
			throw new ArgumentOutOfRangeException(nameof(selection));
		this.selection = selection;
	}

	public override bool Equals(object? obj) => obj is CellSprite cs && Equals(cs);

	public override int GetHashCode() => HashCode.Combine(SpriteSheet, selection);

	public bool Equals(CellSprite cellSprite)
	{
		if (cellSprite.SpriteSheet != SpriteSheet)
			return false;
		return cellSprite.selection == Selection;
	}

	/// <summary>
	/// The static object.Equals handles null on either side before calling the virtual Equals.
	/// </summary>
	public static bool operator ==(CellSprite left, CellSprite right) => Equals(left, right);
	public static bool operator !=(CellSprite left, CellSprite right) => !Equals(left, right);
}
