/*
 * A drawable submesh built from separate vertex buffers, one per attribute, plus an optional
 * 32-bit index buffer. The AddBuffer overloads make one buffer per attribute, record whether
 * normals or tangents were added, and keep the position buffer in slot 0. When the primitive count
 * is unknown, the first position buffer fills it in using the topology current at that moment, so
 * set the topology first. Apply binds the index buffer, lets the material configure the shader,
 * passes it the normal and tangent flags, and binds the vertex buffers.
 */
using System.Diagnostics;
using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Backend.Render;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Rendering;
using Lycoris.Graphics.Shader;
using Lycoris.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Meshes;

[DebuggerDisplay("{" + nameof(DebugDisplayName) + "}")]
public class ComplexSubMesh : ISubMesh
{
    public string? Name { get; set; }
    public bool Hidden { get; set; }
    public VBO[] VertexBuffers { get; private set; } = [];
    public IBO? IndexBuffer { get; }
    public IMaterial Material { get; set; }
    public int Primitives { get; private set; }

    public BufferType BufferType { get; }
    /// <summary>
    /// PrimitiveType is updated only through SetTopology, which the TopologyType setter calls.
    /// </summary>
    private TopologyType topologyType = TopologyType.TriangleList;
    public TopologyType TopologyType
    {
        get => topologyType;
        set => SetTopology(value);
    }

    public PrimitiveType PrimitiveType { get; private set; }
    
    private bool includesNormals;
    private bool includesTangents;
    
    public ComplexSubMesh(
        int? primitives,
        uint[]? indices = null
    )
    {
        // Zero means unknown, and the first position buffer added fills it in from the vertex
        // count, or the index count of an indexed mesh.
        Primitives = primitives ?? 0;

        IndexBuffer = indices == null
            ? null
            : IBO.Create(IndexElementSize.ThirtyTwoBits, indices, 0, null, BufferUsage.WriteOnly);
        // An element buffer exactly when indices were given, and an array buffer otherwise.
        BufferType = indices == null ? BufferType.ArrayBuffer : BufferType.ElementArrayBuffer;
    }

    /// <summary>
    /// The index data is read back and uploaded into a new index buffer. The clone gets its own
    /// VertexBuffers array holding this mesh's entries.
    /// </summary>
    public ISubMesh Clone()
    {
        // Assigning TopologyType goes through SetTopology, so the clone's PrimitiveType matches as
        // well.
        var mesh = new ComplexSubMesh(Primitives, IndexBuffer?.GetData<uint>()) {
            Name = Name,
            Hidden = Hidden,
            Material = Material,
            TopologyType = TopologyType,
            includesNormals = includesNormals,
            includesTangents = includesTangents,
            VertexBuffers = new VBO[VertexBuffers.Length]
        };

        for (var i = 0; i < VertexBuffers.Length; i++)
        {
            mesh.VertexBuffers[i] = VertexBuffers[i];
        }

        return mesh;
    }

    public ShaderPrincipal Apply(ShaderPrincipal shader)
    {
        // A non-indexed mesh leaves Frame.IndexBuffer as it is.
        if (IndexBuffer != null)
        {
            Frame.IndexBuffer = IndexBuffer;
        }

        // With no material, Apply returns before the flags are set and before the vertex buffers
        // are bound.
        if (Material == null) {
            return shader;
        }

        shader = Material.Apply(shader);
        shader["include_normals"] = includesNormals;
        shader["include_tangents"] = includesTangents;

        Frame.SetVertexBuffers(VertexBuffers);

        return shader;
    }

    public void AddBuffer(Vector4[] data, VertexBufferType vertexBufferType)
    {
        // The |= keeps the flag true once any tangent buffer has been added.
        includesTangents |= vertexBufferType == VertexBufferType.Tangent;

        AddBuffer(data, vertexBufferType.Declaration());
    }

    public void AddBuffer(Vector3[] data, VertexBufferType vertexBufferType)
    {
        // Uses the index count when indexed. For example, a triangle list with 36 indices gives 36
        // / 3 = 12 primitives, and a non-indexed list of 9 positions gives 3.
        if (vertexBufferType == VertexBufferType.Position && Primitives == 0) {
            Primitives = TopologyType.CalculatePrimitiveCount(IndexBuffer?.Buffer.IndexCount ?? data.Length);
        }

        includesNormals |= vertexBufferType == VertexBufferType.Normal;

        AddBuffer(data, vertexBufferType.Declaration());
    }

    /// <summary>
    /// The index picks the attribute set, such as the second texture coordinate set for 1.
    /// </summary>
    public void AddBuffer(Vector2[] data, VertexBufferType vertexBufferType, int index)
    {
        AddBuffer(data, vertexBufferType.Declaration(index));
    }

    public void AddBuffer(Color[] data, VertexBufferType vertexBufferType, int index)
    {
        AddBuffer(data, vertexBufferType.Declaration(index));
    }

    public void SetTopology(TopologyType topology)
    {
        topologyType = topology;
        PrimitiveType = topology.ToPrimitiveType();
    }

    private void AddBuffer<T>(T[] data, VertexDeclaration declaration)
        where T : struct
    {
        if (declaration == VertexBufferTypeExtensions.PositionDeclaration)
        {
            var newBuffers = VertexBuffers;
            Array.Resize(ref newBuffers, VertexBuffers.Length + 1);
            // move the current first buffer to the end so the position buffer comes first
            newBuffers[^1] = newBuffers[0];
            newBuffers[0] = VBO.Create(declaration, data);
            VertexBuffers = newBuffers;
        }
        else
        {
            VertexBuffers = VertexBuffers.Add(VBO.Create(declaration, data));
        }
    }

    private string DebugDisplayName => Name ?? "ComplexSubMesh";
}
