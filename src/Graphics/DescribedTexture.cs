/*
 * Pairs a texture with a UV channel index. The Once overload resolves its texture right away in
 * the constructor. The debugger shows name and index.
 */
using System.Diagnostics;
using Lycoris.Core.Async;

namespace Lycoris.Graphics;

[DebuggerDisplay("{DebugDisplayString}")]
public class DescribedTexture
{
	public string Name => Texture.Name;
	public TextureS Texture { get; }
	public uint UVIndex { get; init; }

	public DescribedTexture(TextureS texture, uint uvIndex = 0u) : this(Once.New(texture), uvIndex)
	{
	}

	public DescribedTexture(Once<TextureS> texture, uint uvIndex = 0u)
	{
		Texture = texture.Get();
		UVIndex = uvIndex;
	}

	private string DebugDisplayString => $"{Name} (UV: {UVIndex})";
}
