/*
 * Defines a mesh list that can also yield every sub-mesh paired with its owning mesh. Empty
 * returns a fresh list on each call.
 */
using Lycoris.Graphics.Meshes;

namespace Lycoris.Graphics;

public interface MeshCollection : IList<Mesh>
{
	IEnumerable<(ISubMesh, Mesh)> SubMeshes { get; }

	private class BasicCollection : List<Mesh>, MeshCollection
	{
		public IEnumerable<(ISubMesh, Mesh)> SubMeshes => this.SelectMany(m => m.Select(sm => (sm, m)));
	}

	public static MeshCollection Empty => new BasicCollection();
}
