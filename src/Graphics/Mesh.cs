/*
 * Holds a named list of sub-meshes with a transform kept in two forms: the composed matrix, and
 * its scale, rotation and translation parts. Setting the matrix decomposes it into the parts, and
 * setting any part recomposes the matrix, so the two forms stay in step. The copy constructor
 * clones every sub-mesh instead of sharing them.
 */
using System.Collections;
using Lycoris.Graphics.Meshes;
using Microsoft.Xna.Framework;

namespace Lycoris.Graphics;

public class Mesh : IReadOnlyList<ISubMesh>
{
	public string Name;

	private readonly List<ISubMesh> subMeshes = [];

	public int Count => subMeshes.Count;

	public Mesh()
	{
	}

	/// <summary>
	/// Copies the name, the transform and the list, cloning each sub-mesh.
	/// </summary>
	public Mesh(Mesh source) : this()
	{
		Name = source.Name;
		Transform = source.Transform;
		subMeshes = source.subMeshes.Select(m => m.Clone()).ToList();
	}


	private Matrix transform = Matrix.Identity;

	public Matrix Transform
	{
		get => transform;
		set
		{
			transform = value;
			// Decompose writes the three backing fields directly and skips their setters, so no
			// recomposition runs here.
			transform.Decompose(out scale, out rotation, out translation);
		}
	}

	private Quaternion rotation = Quaternion.Identity;

	public Quaternion Rotation
	{
		get => rotation;
		set
		{
			rotation = value;
			UpdateTransform();
		}
	}

	#region Transform methods

	private Vector3 scale = Vector3.One;

	public Vector3 Scale
	{
		get => scale;
		set
		{
			scale = value;
			UpdateTransform();
		}
	}

	private Vector3 translation = Vector3.Zero;

	public Vector3 Translation
	{
		get => translation;
		set
		{
			translation = value;
			UpdateTransform();
		}
	}

	#endregion

	#region Enumeration methods

	public IEnumerator<ISubMesh> GetEnumerator() => subMeshes.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public void Add(ISubMesh subMesh)
	{
		subMeshes.Add(subMesh);
	}

	public ISubMesh this[int index] => subMeshes[index];

	private void UpdateTransform() =>
		transform = CreateTransformMatrix(translation, scale, rotation);

	/// <summary>
	/// Scale is applied first, then rotation, then translation. For example, scale 2 with no
	/// rotation and translation (1,0,0) maps the point (1,0,0) to (3,0,0).
	/// </summary>
	private static Matrix CreateTransformMatrix(Vector3 translation, Vector3 scale, Quaternion rotation) =>
		Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(translation);


	#endregion

	#region To string

	public override string ToString()
	{
		if (string.IsNullOrEmpty(Name))
		{
			return "Mesh";
		}
		return $"Mesh ({Name})";
	}

	#endregion
}
