/*
 * Declares the 2D rigid body contract as a collider interface, and adds a component that keeps a
 * box collider sized to its sprite. SpriteCollider creates the BoxCollider2D in Awake and copies
 * the sprite size into it in Start. In Update it resizes the collider whenever the current
 * sprite's size changes, unless the object is static.
 */
using Lycoris.Backend.Attributes;
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

[NeedsMixin]
[ShowInUI("RigidBody2D")]
public interface RigidBody2D : Collider
{
  public Vector2 Velocity { get; set; }
  public Vector2 AngularVelocity { get; set; }
  public float AngularDamping { get; set; }
  public float Mass { get; set; }

  public void Move(float x, float y);

  /// <summary>
  /// The default implementations send single-axis moves through Move, with the other axis set to
  /// zero.
  /// </summary>
  public void MoveX(float x)
  {
    Move(x, 0);
  }

  public void MoveY(float y)
  {
    Move(0, y);
  }

  public void ApplyForce(Vector2 force, Vector2 origin = default);
}

[AllowUIUpdate]
public class SpriteCollider : Component
{
  private BoxCollider2D boxCollider;
  private ColliderFlags colliderFlags = ColliderFlags.Transformable;
  private SpriteRenderer spriteRenderer;
  private Size lastSize;

  protected internal override void Awake()
  {
    boxCollider = GameObject.AddComponent<BoxCollider2D>();
    boxCollider.ColliderFlags = ColliderFlags.Transformable;
  }

  /// <summary>
  /// Relies on the boxCollider created in Awake and on a SpriteRenderer being found, then applies
  /// the stored collider flags.
  /// </summary>
  protected internal override void Start()
  {
    spriteRenderer = FindComponent<SpriteRenderer>();
    lastSize = spriteRenderer.CurrentSprite.Size;
    boxCollider.Size = lastSize;
    boxCollider.ColliderFlags = colliderFlags;
  }

  protected internal override void Update()
  {
    var size = spriteRenderer.CurrentSprite.Size;
    if(GameObject.IsStatic) // can't change
      return;
    
    if (size != lastSize)
    {
      boxCollider.Size = size;
      lastSize = size;
    }
  }
}
