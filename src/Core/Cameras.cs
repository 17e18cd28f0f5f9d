/*
 * Tracks the active camera, starting with a NoOpCamera whose view is a SimpleRenderSpan, and
 * remembers the first non-NoOp camera made current as DrawCamera.
 */
using Microsoft.Xna.Framework;

namespace Lycoris.Core;

public class Cameras
{
    private Camera current;

    public readonly Camera DefaultCamera = new NoOpCamera();

    public Cameras()
    {
        Current = DefaultCamera;
    }

    public Camera Current
    {
        get => current;
        set => SetCamera(value);
    }

    public Camera DrawCamera { get; internal set; }

    public Graphics.Rendering.IRenderSpan CreateRenderSpan(DeltaTime deltaTime)
    {
        return Current.View.CreateSpan(deltaTime);
    }

    public void SetCamera(Camera camera)
    {
        if (DrawCamera == null && camera is not NoOpCamera)
            DrawCamera = camera;

        // Switching to a different camera marks its view fully modified, so renderers rebuild both
        // matrices for it.
        if (current != camera)
            camera.View.Modified = Graphics.Rendering.IView.ModificationFlag.All;

        current = camera;
    }

    private class NoOpCamera : Camera
    {
        public override Graphics.Rendering.IView View { get; } = new Graphics.Rendering.SimpleRenderSpan();
    }
}
