/*
 * Turns a list of AnyVertex into one MonoGame vertex array whose format fits every vertex, and
 * exposes it along with its VertexDeclaration. The constructor asks each vertex for its best form
 * through ToBest and maps that to a VertexType. It folds those types through SetBestVertexType to
 * settle one shared VerticesType, then converts every vertex to it. Each As...Array accessor casts
 * the stored array, so a caller must use the one matching VerticesType or get an
 * InvalidCastException.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;

public class AnyVertices
{
	/// <summary>
	/// SetBestVertexType compares these values as numbers, so their declared order matters;
	/// reordering them changes which formats mix.
	/// </summary>
	public enum VertexType
	{
		VertexPosition,
		VertexPositionColor,
		VertexPositionColorTexture,
		VertexPositionTexture,
		VertexPositionNormalTexture,
		VertexPositionColorNormalTexture,
		VertexPositionColorNormal
	}

	public readonly int Length;
	/// <summary>
	/// Keeps this default only when the list is empty, since no vertex ever sets it.
	/// </summary>
	public VertexType VerticesType { get; private set; } = VertexType.VertexPositionColorNormalTexture;
	private readonly object nativeObject;
	/// <summary>
	/// False until the first vertex has set VerticesType, so that vertex is taken as is, not
	/// merged.
	/// </summary>
	private bool isInitialTypeDetermined;

	/// <summary>
	/// Builds a new instance on each access, with an empty VertexPositionColorNormalTexture array
	/// and Length 0.
	/// </summary>
	public static AnyVertices Empty => new([]);

	public AnyVertices(List<AnyVertex> vertices)
	{
		nativeObject = CreateNativeArray(vertices);
		Length = vertices.Count;
	}

	public VertexPosition[] AsVertexPositionArray()
	{
		return (VertexPosition[])nativeObject;
	}

	public VertexPositionColor[] AsVertexPositionColorArray()
	{
		return (VertexPositionColor[])nativeObject;
	}

	public VertexPositionColorTexture[] AsVertexPositionColorTextureArray()
	{
		return (VertexPositionColorTexture[])nativeObject;
	}

	public VertexPositionTexture[] AsVertexPositionTextureArray()
	{
		return (VertexPositionTexture[])nativeObject;
	}

	public VertexPositionColorNormal[] AsVertexPositionColorNormalArray()
	{
		return (VertexPositionColorNormal[])nativeObject;
	}

	public VertexPositionNormalTexture[] AsVertexPositionNormalTextureArray()
	{
		return (VertexPositionNormalTexture[])nativeObject;
	}

	public VertexPositionColorNormalTexture[] AsVertexPositionColorNormalTextureArray()
	{
		return (VertexPositionColorNormalTexture[])nativeObject;
	}

	/// <summary>
	/// Follows VerticesType, so it always describes the array the constructor built.
	/// </summary>
	public VertexDeclaration VertexDeclaration => VerticesType switch
	{
		VertexType.VertexPosition => VertexPosition.VertexDeclaration,
		VertexType.VertexPositionColor => VertexPositionColor.VertexDeclaration,
		VertexType.VertexPositionColorTexture => VertexPositionColorTexture.VertexDeclaration,
		VertexType.VertexPositionTexture => VertexPositionTexture.VertexDeclaration,
		VertexType.VertexPositionNormalTexture => VertexPositionNormalTexture.VertexDeclaration,
		VertexType.VertexPositionColorNormalTexture => VertexPositionColorNormalTexture.VertexDeclaration,
		VertexType.VertexPositionColorNormal => VertexPositionColorNormal.VertexDeclaration,
		_ => throw new ArgumentOutOfRangeException()
	};

	/// <summary>
	/// Runs from the constructor and sets VerticesType as a side effect before converting.
	/// </summary>
	private object CreateNativeArray(List<AnyVertex> vertices)
	{
		// For vertices whose best forms are ColorNormalTexture, NormalTexture and then
		// ColorNormal, the shared type goes ColorNormalTexture, then NormalTexture, then
		// VertexPosition.
		foreach (var vertexType in vertices.Select(vertex => VertexTypeFromObjectType(vertex.ToBest())))
			SetBestVertexType(vertexType);

		return VerticesType switch
		{
			VertexType.VertexPosition => vertices.Select(v => v.ToVertexPosition()).ToArray(),
			VertexType.VertexPositionColor => vertices.Select(v => v.ToVertexPositionColor()).ToArray(),
			VertexType.VertexPositionColorTexture => vertices.Select(v => v.ToVertexPositionColorTexture()).ToArray(),
			VertexType.VertexPositionTexture => vertices.Select(v => v.ToVertexPositionTexture()).ToArray(),
			VertexType.VertexPositionNormalTexture => vertices.Select(v => v.ToVertexPositionNormalTexture()).ToArray(),
			VertexType.VertexPositionColorNormalTexture => vertices.Select(v => v.ToVertexPositionColorNormalTexture()).ToArray(),
			VertexType.VertexPositionColorNormal => vertices.Select(v => v.ToVertexPositionColorNormal()).ToArray(),
			_ => throw new ArgumentOutOfRangeException()
		};
	}

	/// <summary>
	/// Merges one vertex's type into the running shared type; the result depends on the order
	/// vertices arrive.
	/// </summary>
	private void SetBestVertexType(VertexType vertexType)
	{
		if (!isInitialTypeDetermined)
		{
			VerticesType = vertexType;
			isInitialTypeDetermined = true;
			return;
		}

		if (VerticesType == vertexType)
			return;

		switch (vertexType)
		{
			// A position-only or position-color vertex takes over the shared type whatever it was
			// before.
			case VertexType.VertexPosition:
			case VertexType.VertexPositionColor:
				VerticesType = vertexType;
				break;

			// A texture vertex changes the type only when it is VertexPositionColorNormal, the
			// last value; otherwise the current format stays, e.g. ColorNormalTexture with a
			// PositionTexture vertex stays ColorNormalTexture.
			case VertexType.VertexPositionColorTexture or VertexType.VertexPositionTexture:
			{
				if (VerticesType >= VertexType.VertexPositionColorNormal)
					VerticesType = VertexType.VertexPosition;
				break;
			}

			case VertexType.VertexPositionNormalTexture:
			case VertexType.VertexPositionColorNormal:
			{
				// A full vertex narrows to this one's format. The other texture formats, from
				// VertexPositionColorTexture to VertexPositionNormalTexture, cannot be mixed with a
				// normal-only or normal-texture vertex.
				if (VerticesType == VertexType.VertexPositionColorNormalTexture)
					VerticesType = vertexType;
				else if (VerticesType is >= VertexType.VertexPositionColorTexture and <= VertexType.VertexPositionNormalTexture)
					VerticesType = VertexType.VertexPosition;
				break;
			}
		}
	}

	/// <summary>
	/// Any type not listed here, VertexPosition among them, maps to VertexPosition.
	/// </summary>
	private static VertexType VertexTypeFromObjectType(object vertex) => vertex switch
	{
		VertexPositionColorNormalTexture => VertexType.VertexPositionColorNormalTexture,
		VertexPositionNormalTexture => VertexType.VertexPositionNormalTexture,
		VertexPositionTexture => VertexType.VertexPositionTexture,
		VertexPositionColorTexture => VertexType.VertexPositionColorTexture,
		VertexPositionColor => VertexType.VertexPositionColor,
		VertexPositionColorNormal => VertexType.VertexPositionColorNormal,
		_ => VertexType.VertexPosition
	};
}
