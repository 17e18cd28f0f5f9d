/*
 * A perspective camera component that keeps its view and projection matrices in step with its
 * GameObject's transform and the viewport aspect ratio; it also serves as its own render span and
 * view. Start builds both matrices and subscribes to transform changes. Each rebuild ORs a bit
 * into Modified, and PostDraw clears it after a frame is drawn, so renderers can tell which
 * matrices changed since the last draw. It also turns screen points into world rays and into
 * points on the z = 0 plane.
 */
using Lycoris.Core.Object;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lycoris.Core;

public class Camera : Component, Graphics.Rendering.IRenderSpan, Graphics.Rendering.IView
{
    public const float FarPlaneDistance = 1000;

    private float aspectRatio;

    public DeltaTime DeltaTime { get; private set; } = new(new GameTime());
    public virtual Graphics.Rendering.IView View => this;
    public Vector3 Position => GameObject.Transform.WorldPosition;

    public Matrix ViewMatrix { get; private set; } = Matrix.Identity;
    public Matrix ProjectionMatrix { get; private set; } = Matrix.Identity;

    public HashSet<Graphics.Rendering.DrawLayer> HiddenLayers { get; private set; } = new();

    /// <summary>
    /// Starts at All so the first draw treats both matrices as new.
    /// </summary>
    public Graphics.Rendering.IView.ModificationFlag Modified { get; set; } =
        Graphics.Rendering.IView.ModificationFlag.All;

    public float AspectRatio
    {
        get => aspectRatio;
        set
        {
            // The projection is rebuilt, and the Projection flag set, only when the ratio actually
            // changes; assigning the same value does nothing.
            var update = value != aspectRatio;
            aspectRatio = value;
            if (update) ProjectionMatrix = CreateProjectionMatrix();
        }
    }

    protected internal override void Start()
    {
        // Written to the field rather than the property, so the projection is built exactly once,
        // by the next line.
        aspectRatio = Engine.Graphics.Device.Viewport.AspectRatio;
        ProjectionMatrix = CreateProjectionMatrix();
        // The view is built from the transform now and rebuilt whenever it raises OnChange.
        RecalculateMatrices();
        GameObject.Transform.OnChange += RecalculateMatrices;
    }

    public void PostDraw()
    {
        Modified = Graphics.Rendering.IView.ModificationFlag.None;
    }

    private void RecalculateMatrices(Transform.ChangeType changeType, Transform transform)
    {
        RecalculateMatrices();
    }

    private void RecalculateMatrices()
    {
        var transform = GameObject.Transform;
        ViewMatrix = Matrix.CreateLookAt(transform.WorldPosition, transform.WorldPosition + transform.Forward,
            transform.Up);
        Modified |= Graphics.Rendering.IView.ModificationFlag.View;
    }

    public Graphics.Rendering.IRenderSpan CreateSpan(DeltaTime deltaTime)
    {
        // Stores the frame's delta and returns this camera itself as the span, so no new object is
        // created per frame.
        DeltaTime = deltaTime;
        return this;
    }

    public Ray ScreenPointToRay(Vector2 position)
    {
        var viewport = Engine.Graphics.Device.Viewport;
        var nearPoint = new Vector3(position, viewport.MinDepth);
        var farPoint = new Vector3(position, viewport.MaxDepth);
        // Unprojects the near and far depth through the current camera's matrices to get a
        // direction. The ray starts at this camera's world position.
        var projection = Engine.Cameras.Current.ProjectionMatrix;
        var view = Engine.Cameras.Current.ViewMatrix;
        var world = viewport.Unproject(nearPoint, projection, view, Matrix.Identity);
        var direction = Vector3.Normalize(viewport.Unproject(farPoint, projection, view, Matrix.Identity) - world);
        return new Ray(Position, direction);
    }

    /// <summary>
    /// Where the ray from the screen point meets the plane z = 0.
    /// </summary>
    public Vector2 ScreenPointToWorld(Vector2 position)
    {
        var ray = ScreenPointToRay(position);
        // Steps back along the ray by Position.Z / Direction.Z to reach z = 0. For example, from
        // (2, 3, 10) along (0, 0, -1) the factor is -10, giving (2, 3, 0). A ray with zero Z
        // direction yields non-finite coordinates.
        var vector = ray.Position - ray.Direction * (ray.Position.Z / ray.Direction.Z);
        return new Vector2(vector.X, vector.Y);
    }

    private Matrix CreateProjectionMatrix()
    {
        Modified |= Graphics.Rendering.IView.ModificationFlag.Projection;
        // Uses an 80 degree field of view, a near plane at 0.1 and a far plane at
        // FarPlaneDistance.
        return Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(80.0f), aspectRatio, 0.1f, FarPlaneDistance);
    }
}
