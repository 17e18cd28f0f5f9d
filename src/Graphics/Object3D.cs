/*
 * Stores meshes in insertion order, plus a second list of every sub-mesh paired with its mesh and
 * ordered by material draw order. The constructors, Add, Insert and the indexer setter all feed
 * AddSubMeshes, while Remove and Clear prune the second list, so the two lists change together. A
 * copy builds new meshes, and those meshes clone their sub-meshes.
 */
using Lycoris.Graphics.Meshes;

namespace Lycoris.Graphics;

public class Object3D : MeshCollection
{
	#region Submesh stuff

	private List<(ISubMesh subMesh, Mesh mesh)> sortedSubMeshes = [];

	public Object3D(List<Mesh> meshes)
	{
		foreach(var mesh in meshes)
		{
			this.meshes.Add(mesh);
			AddSubMeshes(mesh);
		}
	}

	public Object3D(Object3D source) : this(source.meshes.Select(m => new Mesh(m)).ToList())
	{
	}

	#endregion

	#region MeshCollection Implementation

	private List<Mesh> meshes = [];

	public int Count => meshes.Count;

	public bool IsReadOnly => false;

	public IEnumerator<Mesh> GetEnumerator() => meshes.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => meshes.GetEnumerator();

	public void Add(Mesh item)
	{
		meshes.Add(item);
		AddSubMeshes(item);
	}

	public void Clear()
	{
		meshes.Clear();
		sortedSubMeshes.Clear();
	}

	public bool Contains(Mesh item) => meshes.Contains(item);

	public void CopyTo(Mesh[] array, int arrayIndex) => meshes.CopyTo(array, arrayIndex);

	public bool Remove(Mesh item)
	{
		if (!meshes.Remove(item))
			return false;

		foreach (var subMesh in item)
		{
			// Entries are matched on the sub-mesh and mesh pair, so the same sub-mesh held by
			// another mesh stays in the list.
			sortedSubMeshes.Remove((subMesh, item));
		}

		return true;
	}

	public int IndexOf(Mesh item) => meshes.IndexOf(item);

	public void Insert(int index, Mesh item)
	{
		meshes.Insert(index, item);
		// The sub-mesh list follows draw order only, so the index given here does not affect where
		// the sub-meshes land.
		AddSubMeshes(item);
	}

	public void RemoveAt(int index) => Remove(meshes[index]);

	public IEnumerable<(ISubMesh, Mesh)> SubMeshes => sortedSubMeshes;

	public Mesh this[int index]
	{
		get => meshes[index];
		set
		{
			RemoveAt(index);
			Insert(index, value);
		}
	}

	public Mesh? this[string name]
	{
		get => meshes.Find(m => m.Name == name);
	}

	#endregion

	#region Add submesh stuff

	/// <summary>
	/// Add all submeshes, keeping them sorted
	/// from the smallest draw order to the greatest one.
	/// </summary>
	private void AddSubMeshes(Mesh mesh)
	{
		foreach (var subMesh in mesh)
		{
			if (sortedSubMeshes.Count == 0)
			{
				sortedSubMeshes.Add((subMesh, mesh));
				continue;
			}

			// A missing material counts as draw order 0. Equal orders go after existing ones. With
			// orders [0,2,2,5], a new 2 fails the check against the last entry (5), and the scan
			// stops at index 3, which places it after both 2s.
			var drawOrder = subMesh.Material?.DrawOrder ?? 0;
			var lastDrawOrder = sortedSubMeshes[^1].subMesh.Material?.DrawOrder ?? 0;
			if (drawOrder >= lastDrawOrder)
			{
				sortedSubMeshes.Add((subMesh, mesh));
				continue;
			}

			var i = 0;
			for (; i < sortedSubMeshes.Count; i++)
			{
				var otherDrawOrder = sortedSubMeshes[i].subMesh.Material?.DrawOrder ?? 0;
				if (drawOrder < otherDrawOrder)
				{
					break;
				}
			}

			sortedSubMeshes.Insert(i, (subMesh, mesh));
		}
	}

	#endregion
}
