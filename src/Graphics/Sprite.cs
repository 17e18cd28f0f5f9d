using Lycoris.Core;
using Lycoris.Discovery;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

/// <summary>
/// Represents a 2D image.
/// </summary>
public class Sprite : IResource
{
	/// <summary>
	/// Path and Size come from the base texture, so they follow any change to BaseTexture.
	/// </summary>
	public virtual string Path => BaseTexture.Path;

	public virtual Size Size => BaseTexture.Size;


	public virtual string Name { get; set; } = "";

	public virtual TextureS BaseTexture { get; set; } = Graphics.BlankTexture;

	/// <summary>
	/// The sprite takes the texture's name at creation; renaming the texture later does not change
	/// it.
	/// </summary>
	public static Sprite Of(TextureS texture)
	{
		return new Sprite
		{
			BaseTexture = texture,
			Name = texture.Name
		};
	}

	/// <summary>
	/// Shared instance; its Name and BaseTexture have setters, so changing it affects every user.
	/// </summary>
	public static readonly Sprite Empty = new();

	internal virtual void Apply(SpriteRenderer renderer)
	{
		renderer.Texture = BaseTexture;
		// A plain sprite covers the whole texture, so any mask left by an earlier sprite is
		// cleared.
		renderer.OverrideMask = null;
	}
}

/// <summary>
/// Represents a sprite sheet of multiple sprites.
/// </summary>
public class SpriteSheet : IResource
{
	public string Name { get; set; } = "";

	[ShowInUI(PropertyHint.File)]
	public TextureS Texture { get; set; } = Graphics.BlankTexture;

	/// <summary>
	/// The sub-regions in <see cref="Texture"/>.
	/// </summary>
	public List<TextureMask> Regions { get; } = [];

	public SpriteSheet()
	{
	}

	/// <summary>
	/// The path of this sprite sheet.
	/// Each sprite sheet has its own path, but they may share the same texture path.
	/// </summary>
	public virtual string Path { get; internal set; }

	public SpriteSheet(TextureS texture) : this()
	{
		Texture = texture;
	}

	public override bool Equals(object? obj)
	{
		return obj is SpriteSheet spriteSheet && Equals(spriteSheet);
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(Texture, Regions);
	}

	/// <summary>
	/// Equal only when both the texture and the region list are the same instances; two sheets with
	/// equal regions in separate lists differ.
	/// </summary>
	public bool Equals(SpriteSheet spriteSheet)
	{
		if (!ReferenceEquals(spriteSheet.Texture, Texture))
		{
			return false;
		}

		if (!ReferenceEquals(spriteSheet.Regions, Regions))
		{
			return false;
		}

		return true;
	}

	public static bool operator ==(SpriteSheet left, SpriteSheet right)
	{
		// Calls object.Equals, which handles null on either side before the overridden Equals.
		return Equals(left, right);
	}

	public static bool operator !=(SpriteSheet left, SpriteSheet right)
	{
		return !Equals(left, right);
	}
}
