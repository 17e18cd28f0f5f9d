namespace Lycoris.Graphics.Meshes;

/// <summary>
/// Represents the types of vertices in a <see cref="Lycoris.Backend.VBO"/>.
/// </summary>
public enum VertexBufferType
{
    /// <summary>
    /// Values are fixed explicitly and must stay stable.
    /// </summary>
    Position = 0,
    Normal = 1,
    Tangent = 2,
    TexCoord = 3,
    Color = 4,
}
