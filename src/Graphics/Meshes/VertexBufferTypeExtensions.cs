/*
 * Maps vertex attribute kinds to MonoGame vertex declarations, each describing a single element at
 * offset 0, since every attribute has its own buffer. Position, normal and tangent use shared
 * static instances. Texture-coordinate and color declarations are built lazily per set index and
 * cached, so the same index always returns the same instance. Returning the shared
 * PositionDeclaration is what lets ComplexSubMesh recognise a position buffer by comparing against
 * it.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics.Meshes;

public static class VertexBufferTypeExtensions
{
    public static readonly VertexDeclaration PositionDeclaration = new(
        [
            new VertexElement(
                0,
                VertexElementFormat.Vector3,
                VertexElementUsage.Position,
                0
            )
        ]
    );
    public static readonly VertexDeclaration NormalDeclaration = new(
        [
            new VertexElement(
                0,
                VertexElementFormat.Vector3,
                VertexElementUsage.Normal,
                0
            )
        ]
    );
    /// <summary>
    /// Tangents are Vector4, as glTF gives them: the w component is the bitangent's sign.
    /// </summary>
    public static readonly VertexDeclaration TangentDeclaration = new(
        [
            new VertexElement(
                0,
                VertexElementFormat.Vector4,
                VertexElementUsage.Tangent,
                0
            )
        ]
    );
    
    /// <summary>
    /// Caches keyed by attribute set index, filled on first request.
    /// </summary>
    private static readonly Dictionary<int, VertexDeclaration> TexCoordDeclarations = new();
    private static readonly Dictionary<int, VertexDeclaration> ColorDeclarations = new();
    
    /// <summary>
    /// The index matters only for TexCoord and Color and is ignored for the other kinds; an
    /// unlisted kind throws.
    /// </summary>
    public static VertexDeclaration Declaration(this VertexBufferType type, int index = 0)
    {
        return type switch
        {
            VertexBufferType.Position => PositionDeclaration,
            VertexBufferType.Normal => NormalDeclaration,
            VertexBufferType.Tangent => TangentDeclaration,
            VertexBufferType.TexCoord => TexCoordDeclaration(index),
            VertexBufferType.Color => ColorDeclaration(index),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// For example, index 1 builds a Vector2 element with usage index 1, and every later call with
    /// 1 returns that same cached declaration.
    /// </summary>
    public static VertexDeclaration TexCoordDeclaration(int index = 0)
    {
        if (TexCoordDeclarations.TryGetValue(index, out var declaration))
        {
            return declaration;
        }
        declaration = new VertexDeclaration([
            new VertexElement(
                0,
                VertexElementFormat.Vector2,
                VertexElementUsage.TextureCoordinate,
                index
            )
        ]);
        TexCoordDeclarations[index] = declaration;
        return declaration;
        
    }

    /// <summary>
    /// VertexElementFormat.Color is four packed bytes, matching the Color[] data that
    /// ComplexSubMesh uploads.
    /// </summary>
    public static VertexDeclaration ColorDeclaration(int index = 0)
    {
        if (ColorDeclarations.TryGetValue(index, out var declaration))
        {
            return declaration;
        }
        declaration = new VertexDeclaration([
            new VertexElement(
                0,
                VertexElementFormat.Color,
                VertexElementUsage.Color,
                index
            )
        ]);
        ColorDeclarations[index] = declaration;
        return declaration;
    }

}
