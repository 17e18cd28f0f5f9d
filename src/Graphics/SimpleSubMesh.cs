/*
 * Holds one piece of geometry, with its vertices, optional indices, material and topology, and
 * uploads them into GPU buffers when constructed. Apply binds those buffers on the frame and lets
 * the material adjust the shader. Clone rebuilds the buffers from the same arrays, so a copy does
 * not share vertex or index buffer objects with its source.
 */
using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Render;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Meshes;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;


public class SimpleSubMesh : ISubMesh
{
	private TopologyType topologyType;

	public SimpleSubMesh(AnyVertices vertices, uint[] indices, int primitives, SimpleMaterial? material)
	{

		VertexBuffers = [InitializeVertexBuffer(vertices)];

		Vertices = vertices;
		Indices = indices;
		Primitives = primitives;
		Material = material;
		// Null indices leave IndexBuffer null and select ArrayBuffer. Otherwise a 32-bit index
		// buffer is created and ElementArrayBuffer is used.
		IndexBuffer = indices is null ? null : IBO.Create<uint>(IndexElementSize.ThirtyTwoBits, indices);
		topologyType = TopologyType.TriangleList;
		BufferType = indices is null ? BufferType.ArrayBuffer : BufferType.ElementArrayBuffer;
	}

	public string Name { get; set; }

	public bool Hidden { get; set; }
	public VBO[] VertexBuffers { get; }
	public AnyVertices Vertices { get; }
	public uint[] Indices { get; }
	public int Primitives { get; }
	public Texture2D? Texture { get; }
	public IMaterial? Material { get; set; }

	public bool IsEmpty => Vertices.Length == 0;

	public IBO? IndexBuffer { get; }

	public TopologyType TopologyType
	{
		get => topologyType;
		set => SetTopology(value);
	}

	public PrimitiveType PrimitiveType { get; private set; } = PrimitiveType.TriangleList;

	public BufferType BufferType { get; set; } = BufferType.ElementArrayBuffer;

	/// <summary>
	/// A new sub-mesh with its own GPU buffers, built from the same vertices and indices, and the
	/// same settings.
	/// </summary>
	public ISubMesh Clone()
	{
		// The material is set in the initializer rather than passed as an argument. Assigning
		// TopologyType runs SetTopology, so PrimitiveType follows the copied topology.
		return new SimpleSubMesh(Vertices, Indices, Primitives, null)
		{
			Name = Name,
			Hidden = Hidden,
			Material = Material,
			TopologyType = TopologyType,
			BufferType = BufferType
		};
	}

	/// <summary>
	/// Apply self parameters to the shader.
	/// </summary>
	public ShaderPrincipal Apply(ShaderPrincipal shader)
	{
		// Without an index buffer, the frame's current index buffer is left as it is.
		if (IndexBuffer != null)
		{
			Frame.IndexBuffer = IndexBuffer;
		}

		Frame.SetVertexBuffers(VertexBuffers);

		if (Material is not null)
		{
			// The material may return a different shader object, and that result is what the
			// caller receives.
			shader = Material.Apply(shader);
		}

		return shader;
	}


	/// <summary>
	/// Initializes a VBO.
	/// </summary>
	public static VBO? InitializeVertexBuffer(AnyVertices vertices)
	{
		var buffer = new VBO(vertices.VertexDeclaration, vertices.Length);
		// An empty vertex set still yields a buffer sized for zero vertices, with no data
		// uploaded.
		if (vertices.Length == 0)
		{
			return buffer;
		}


		// Each vertex type is read out as its matching typed array, so SetData gets the element
		// type the declaration describes. An unlisted type throws.
		switch (vertices.VerticesType)
		{
			case AnyVertices.VertexType.VertexPosition:
				buffer.SetData(vertices.AsVertexPositionArray());
				break;
			case AnyVertices.VertexType.VertexPositionColor:
				buffer.SetData(vertices.AsVertexPositionColorArray());
				break;
			case AnyVertices.VertexType.VertexPositionColorTexture:
				buffer.SetData(vertices.AsVertexPositionColorTextureArray());
				break;
			case AnyVertices.VertexType.VertexPositionTexture:
				buffer.SetData(vertices.AsVertexPositionTextureArray());
				break;
			case AnyVertices.VertexType.VertexPositionNormalTexture:
				buffer.SetData(vertices.AsVertexPositionNormalTextureArray());
				break;
			case AnyVertices.VertexType.VertexPositionColorNormalTexture:
				buffer.SetData(vertices.AsVertexPositionColorNormalTextureArray());
				break;
			case AnyVertices.VertexType.VertexPositionColorNormal:
				buffer.SetData(vertices.AsVertexPositionColorNormalArray());
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}

		return buffer;
	}

	public void SetTopology(TopologyType topology)
	{
		topologyType = topology;
		// The primitive type is derived from the topology here, which keeps the two in step.
		PrimitiveType = topology.ToPrimitiveType();
	}
}
