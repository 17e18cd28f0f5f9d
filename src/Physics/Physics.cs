using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Graphics;
using Lycoris.Logging;
using Microsoft.Xna.Framework;

namespace Lycoris.Physics;

public abstract class PhysicsEngine
{
  public abstract PhysicsSettings Settings { get; }
  
  /// <summary>
  ///   Starts the Physics work
  /// </summary>
  public abstract void Start();
  
  /// <summary>
  ///   Stops the Physics work
  /// </summary>
  public abstract void Stop();
  
  /// <summary>
  ///   Checks if a ray hits a collider.
  /// </summary>
  public virtual bool Raycast(Ray ray, out RaycastHit hit)
  {
    // The ray is cut off 1000 units along Direction, so the reach depends on the length of
    // Direction; a unit vector gives 1000 world units.
    return Raycast(ray.Position, ray.Position + ray.Direction * 1000.0f, out hit);
  }
  
  /// <summary>
  ///   Checks if a ray hits a collider.
  /// </summary>
  public abstract bool Raycast(Vector3 rayFrom, Vector3 rayTo, out RaycastHit hit);

  /// <summary>
  ///   Checks if a ray hits a collider.
  /// </summary>
  public virtual List<RaycastHit> RaycastAll(Ray ray)
  {
    // Same 1000-unit cut-off as Raycast; the second argument is an end point, not a direction.
    return RaycastAll(ray.Position, ray.Position + ray.Direction * 1000.0f);
  }

  /// <summary>
  ///   Checks if a ray hits a collider.
  /// </summary>
  public abstract List<RaycastHit> RaycastAll(Vector3 raySourcePosition, Vector3 rayEndPosition);
  
  
  /// <summary>
  ///   Internal method to initialize the physics engine
  /// </summary>
  protected internal abstract void Initialize();
  
  /// <summary>
  ///   Internal method to register colliders
  /// </summary>
  protected internal virtual void OnObjectEnable(GameObject gameObject) {}
  
  /// <summary>
  ///   Internal method to unregister colliders
  /// </summary>
  protected internal virtual void OnObjectDisable(GameObject gameObject) {}

  /// <summary>
  ///   Internal update method
  /// </summary>
  protected internal virtual void Update() {}
  
  /// <summary>
  ///   Internal fixed update method
  /// </summary>
  protected internal virtual void FixedUpdate() {}
  
  /// <summary>
  ///   Internal draw method
  /// </summary>
  protected internal virtual void Draw() {}

  protected Logger Logger { get; } = LoggerFactory.GetLogger();
}

public class RaycastHit
{
  public Collider Collider { get; init; }
  public Vector3 HitPoint { get; init; }
  public Vector3 Source { get; init; }
  public float Distance { get; init; }

  public Transform Transform => Collider.Transform;
  
  /// <summary>
  /// Distance is worked out once from source and hitPoint; the init setters can later make it
  /// disagree with them.
  /// </summary>
  public RaycastHit(Collider collider, Vector3 source, Vector3 hitPoint)
  {
    Collider = collider;
    Source = source;
    HitPoint = hitPoint;
    Distance = Vector3.Distance(source, hitPoint);
  }
}
