using Lycoris.Graphics.Material;

namespace Lycoris.Graphics;

/// <summary>
/// Materials by name; Merge copies another collection in, replacing entries with the same name.
/// </summary>
public class MaterialCollection : Dictionary<string, SimpleMaterial>
{
	public void Merge(MaterialCollection materials)
	{
		foreach (var (name, material) in materials)
		{
			this[name] = material;
		}
	}
}
