/*
 * Collects a vertex's position and optional UV, normal and color, and records in Flags which
 * optional attributes were ever assigned. Constructors and property setters both go through the
 * Set methods, so each assignment sets its flag and no flag is ever cleared. ToBest reads Flags to
 * pick the richest vertex struct the assigned attributes fill. The To methods build a specific
 * struct whatever the flags say, using zero UV and normal and white color for anything unset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Graphics;
public class AnyVertex
{
  /// <summary>
  /// Flags for which attributes a vertex has. PositionTextureNormal and All are combinations that
  /// HasFlag tests as a whole, so every bit in them must be set.
  /// </summary>
  [Flags]
  public enum VertexFlag
  {
    Position = 1 << 0,
    UV = 1 << 1,
    Normal = 1 << 2,
    Color = 1 << 3,
    PositionTextureNormal = Position | UV | Normal,
    All = Position | UV | Normal | Color
  }
  
  public Vector3 Position;

  private Vector2 uv = Vector2.Zero;
  public Vector2 UV
  {
    get => uv;
    set => SetUV(value);
    
  }
  
  private Vector3 normal = Vector3.Zero;
  public Vector3 Normal
  {
    get => normal;
    set=> SetNormal(value);
  }

  private Color color = Color.White;
  public Color Color
  {
    get => color;
    set => SetColor(value);
  }

  /// <summary>
  /// Starts as Position alone because every constructor takes a position.
  /// </summary>
  public VertexFlag Flags { get; private set; } = VertexFlag.Position;

  
  public AnyVertex(Vector3 position, Vector2 uv, Vector3 normal, Color? color = null)
  {
    Position = position;
    UV = uv;
    Normal = normal;
    // A null color leaves white in place and keeps the Color flag off.
    if (color != null)
      Color = color.Value;
  }
  
  public AnyVertex(Vector3 position, Vector3 normal, Color? color = null)
  {
    Position = position;
    Normal = normal;
    if (color != null)
      Color = color.Value;
  }
  
  public AnyVertex(Vector3 position, Vector2 uv, Color? color = null)
  {
    Position = position;
    UV = uv;
    if (color != null)
      Color = color.Value;
  }
  
  public AnyVertex(Vector3 position, Color? color = null)
  {
    Position = position;
    if (color != null)
      Color = color.Value;
  }
  
  public void SetUV(Vector2 uvCoordinates)
  {
    uv = uvCoordinates;
    Flags |= VertexFlag.UV;
  }

  public void SetNormal(Vector3 normal)
  {
    this.normal = normal;
    Flags |= VertexFlag.Normal;
  }

  public void SetColor(Color color)
  {
    this.color = color;
    Flags |= VertexFlag.Color;
  }
  
  public VertexPosition ToVertexPosition()
  {
    return new VertexPosition(Position);
  }
  
  public VertexPositionColor ToVertexPositionColor()
  {
    return new VertexPositionColor(Position, Color);
  }
  
  public VertexPositionColorNormal ToVertexPositionColorNormal()
  {
    return new VertexPositionColorNormal(Position, Color, Normal);
  }
  
  public VertexPositionTexture ToVertexPositionTexture()
  {
    return new VertexPositionTexture(Position, UV);
  }
  
  public VertexPositionNormalTexture ToVertexPositionNormalTexture()
  {
    return new VertexPositionNormalTexture(Position, Normal, UV);
  }

  public VertexPositionColorTexture ToVertexPositionColorTexture()
  {
    return new VertexPositionColorTexture(Position, Color, UV);
  }

  public VertexPositionColorNormalTexture ToVertexPositionColorNormalTexture()
  {
    return new VertexPositionColorNormalTexture(Position, Color, Normal, UV);
  }

  /// <summary>
  /// Returns dynamic because the struct type depends on Flags. Checks run from most attributes to
  /// fewest. For example, a vertex built from position and UV and later given SetColor has
  /// Position, UV and Color set. It fails the first two checks and returns
  /// VertexPositionColorTexture. A normal without UV yields VertexPositionColorNormal even when no
  /// color was set, and that struct then carries white.
  /// </summary>
  public dynamic ToBest()
  {
    if (Flags.HasFlag(VertexFlag.All))
      return ToVertexPositionColorNormalTexture();
    
    if (Flags.HasFlag(VertexFlag.PositionTextureNormal))
      return ToVertexPositionNormalTexture();
    
    if (Flags.HasFlag(VertexFlag.UV))
    {
      if (Flags.HasFlag(VertexFlag.Color))
        return ToVertexPositionColorTexture();
      return ToVertexPositionTexture();
    }
    if (Flags.HasFlag(VertexFlag.Normal))
      return ToVertexPositionColorNormal();
    
    if (Flags.HasFlag(VertexFlag.Color))
      return ToVertexPositionColor();

    return ToVertexPosition();
  }
}
