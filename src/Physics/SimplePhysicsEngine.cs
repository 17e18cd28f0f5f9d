using Lycoris.Core;
using Lycoris.Core.Object;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Physics;

/// <summary>
/// The engine's physics: keeps the enabled objects, steps their rigid bodies each fixed update,
/// casts rays against their box colliders and, with Settings.Debug, draws those boxes as wire
/// frames. There is no collision response.
/// </summary>
public class SimplePhysicsEngine : PhysicsEngine
{
    private readonly HashSet<GameObject> objects = [];
    private bool running;
    private BasicEffect debugEffect;

    public override PhysicsSettings Settings { get; } = new SimplePhysicsSettings();

    /// <summary>
    /// Rigid bodies are stepped only between Start and Stop.
    /// </summary>
    public override void Start() => running = true;

    public override void Stop() => running = false;

    /// <summary>
    /// Makes the effect for the debug drawing, so it needs the graphics device.
    /// </summary>
    protected internal override void Initialize()
    {
        debugEffect = Engine.Graphics.CreateBasicEffect();
        debugEffect.VertexColorEnabled = true;
    }

    /// <summary>
    /// Registers the object and its children; a child that is itself disabled is left out when
    /// colliders are read.
    /// </summary>
    protected internal override void OnObjectEnable(GameObject gameObject)
    {
        objects.Add(gameObject);
        objects.UnionWith(gameObject.GetChildren(true));
    }

    protected internal override void OnObjectDisable(GameObject gameObject)
    {
        objects.Remove(gameObject);
        objects.ExceptWith(gameObject.GetChildren(true));
    }

    protected internal override void FixedUpdate()
    {
        if (!running)
            return;
        var gravity = new Vector2(Settings.Gravity.X, Settings.Gravity.Y);
        foreach (var body in Colliders.OfType<RigidBody2DComponent>())
            body.Step(gravity, DeltaTime.FixedUpdateInterval);
    }

    public override bool Raycast(Vector3 rayFrom, Vector3 rayTo, out RaycastHit hit)
    {
        hit = RaycastAll(rayFrom, rayTo).FirstOrDefault();
        return hit != null;
    }

    /// <summary>
    /// Every box collider that the segment from raySourcePosition to rayEndPosition
    /// crosses, nearest first. A ray starting inside a box hits it at its source.
    /// </summary>
    public override List<RaycastHit> RaycastAll(Vector3 raySourcePosition, Vector3 rayEndPosition)
    {
        var hits = new List<RaycastHit>();
        foreach (var collider in Colliders)
        {
            if (LocalBox(collider) is not { } box)
                continue;
            // In the collider's local space the box is axis-aligned. The transform is affine, so the
            // segment parameter t is the same in both spaces.
            var toLocal = Matrix.Invert(collider.Transform.World);
            var from = Vector3.Transform(raySourcePosition, toLocal);
            var to = Vector3.Transform(rayEndPosition, toLocal);
            if (new Ray(from, to - from).Intersects(box) is { } t && t <= 1)
                hits.Add(new RaycastHit(collider, raySourcePosition,
                    raySourcePosition + (rayEndPosition - raySourcePosition) * t));
        }

        hits.Sort((a, b) => a.Distance.CompareTo(b.Distance));
        return hits;
    }

    /// <summary>
    /// Wire frames of the box colliders, through the camera being drawn.
    /// </summary>
    protected internal override void Draw()
    {
        if (!Settings.Debug)
            return;
        var lines = new List<VertexPositionColor>();
        foreach (var collider in Colliders)
        {
            if (LocalBox(collider) is not { } box)
                continue;
            var world = collider.Transform.World;
            var corners = box.GetCorners().Select(c => Vector3.Transform(c, world)).ToArray();
            // Corners 0-3 are one face and 4-7 the other, in the same order.
            for (var i = 0; i < 4; i++)
            {
                AddLine(lines, corners[i], corners[(i + 1) % 4]);
                AddLine(lines, corners[i + 4], corners[(i + 1) % 4 + 4]);
                AddLine(lines, corners[i], corners[i + 4]);
            }
        }

        if (lines.Count == 0)
            return;
        var view = Engine.Cameras.DrawCamera.View;
        debugEffect.View = view.ViewMatrix;
        debugEffect.Projection = view.ProjectionMatrix;
        var vertices = lines.ToArray();
        foreach (var pass in debugEffect.CurrentTechnique.Passes)
        {
            pass.Apply();
            Engine.Graphics.Device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, vertices.Length / 2);
        }
    }

    /// <summary>
    /// The enabled colliders of the registered objects that are active now.
    /// </summary>
    private IEnumerable<Collider> Colliders => objects
        .Where(o => o.State == State.Active)
        .SelectMany(o => o.Components.Where(c => c.Enabled).OfType<Collider>());

    /// <summary>
    /// The collider's box in its local space, or null for a collider without one.
    /// </summary>
    private static BoundingBox? LocalBox(Collider collider) => collider switch
    {
        BoxCollider box => new BoundingBox(-box.Size / 2, box.Size / 2),
        BoxCollider2D box => new BoundingBox(new Vector3(-box.Size.Width / 2f, -box.Size.Height / 2f, 0),
            new Vector3(box.Size.Width / 2f, box.Size.Height / 2f, 0)),
        _ => null
    };

    private static void AddLine(List<VertexPositionColor> lines, Vector3 from, Vector3 to)
    {
        lines.Add(new VertexPositionColor(from, Color.LimeGreen));
        lines.Add(new VertexPositionColor(to, Color.LimeGreen));
    }
}
