using Lycoris.Backend;
using Lycoris.Backend.Platform.OpenGL.Enumeration;
using Lycoris.Graphics.Material;
using Lycoris.Graphics.Shader;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Meshes;

public interface ISubMesh
{
    /// <summary>
    /// Optional name of the mesh, used in debugging only.
    /// </summary>
    public string? Name { get; set; }
    /// <summary>
    /// If true, the mesh should not be rendered.
    /// </summary>
    public bool Hidden { get; set; }
    /// <summary>
    /// Contains the vertices needed for drawing the mesh.
    /// </summary>
    public VBO[] VertexBuffers { get; }
    /// <summary>
    /// Contains the indices needed for drawing the mesh.
    /// May not exist (be null) if the mesh is not indexed.
    /// </summary>
    public IBO? IndexBuffer { get; }
    /// <summary>
    /// The material to be applied to the mesh.
    /// </summary>
    public IMaterial? Material { get; }
    /// <summary>
    /// The amount of primitives the mesh represents.
    /// For example, the amount of triangles if the mesh is a triangle mesh.
    /// </summary>
    public int Primitives { get; }
    /// <summary>
    /// The type of buffer the mesh is. (0x8892 or 0x8893)
    /// </summary>
    public BufferType BufferType { get; }
    /// <summary>
    /// The type of primitive to be used when rendering the mesh.
    /// </summary>
    public PrimitiveType PrimitiveType { get; }
    /// <summary>
    /// Creates a cloned mesh that can be modified independently.
    /// </summary>
    /// <returns>The cloned mesh.</returns>
    public ISubMesh Clone();
    /// <summary>
    /// Apply the mesh to the provided shader.
    /// </summary>
    /// <param name="shader">The shader to be applied.</param>
    public ShaderPrincipal Apply(ShaderPrincipal shader);
    /// <summary>
    /// Apply the mesh to the provided shader, returning it as the provided type.
    /// </summary>
    /// <param name="shader"></param>
    /// <typeparam name="T">The type of shader to be applied.</typeparam>
    public T Apply<T>(ShaderPrincipal shader)
        where T : ShaderPrincipal
    {
        // Throws InvalidCastException if the shader returned by Apply is not a T.
        return (T)Apply(shader);
    }
}
