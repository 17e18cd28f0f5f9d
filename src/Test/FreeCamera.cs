/*
 * Flies the current camera from input each frame: W and S move along its forward vector, A and D
 * move sideways, a middle-button drag rotates and the scroll wheel pushes forward. Mouse deltas
 * come from comparing this frame's capture with lastCapture. WasTransformed tells subclasses
 * whether the transform changed.
 */
using Lycoris.Core;
using Lycoris.Core.Input;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Util;
using Microsoft.Xna.Framework;

namespace Lycoris.Test;

public class FreeCamera : GameObject
{
    /// <summary>
    /// Units per second; at 30 with a 0.016 s frame, a held key moves 0.48 units per frame.
    /// </summary>
    public float Speed = 30f;
    public float RotationSpeed = 20f;
    protected bool WasTransformed = false;
    
    [AutoAttached] // should be obvious it is always available
    internal Camera Camera = null!;
    
    private MouseCapture? lastCapture;

    public void SetActive()
    {
        Engine.Cameras.Current = Camera;
    }
    
    public override void Initialize()
    {
        Engine.Cameras.Current = Camera;
    }

    public override void Update()
    {
        Update(false);
    }
    
    /// <summary>
    /// With captureOnly set, only the mouse baseline is refreshed, so a later full update measures
    /// drag from this point rather than from an older capture.
    /// </summary>
    protected void Update(bool captureOnly)
    {
        WasTransformed = false;
        if (Engine.Cameras.Current != Camera)
        {
            return;
        }
        
        var capture = Mouse.Capture;
        if (captureOnly)
        {
            lastCapture = capture;
            return;
        }

        if (KeyboardInput.W.IsPressed)
        {
            Transform.Position += Transform.Forward * (Engine.Time.DeltaSeconds * Speed);
            WasTransformed = true;
        }
        
        if (KeyboardInput.S.IsPressed)
        {
            Transform.Position -= Transform.Forward * (Engine.Time.DeltaSeconds * Speed);
            WasTransformed = true;
        }
        
        if (KeyboardInput.A.IsPressed)
        {
            Transform.Position += Transform.World.Left * (Engine.Time.DeltaSeconds * Speed);
            WasTransformed = true;
        }
        
        if (KeyboardInput.D.IsPressed)
        {
            Transform.Position += Transform.World.Right * (Engine.Time.DeltaSeconds * Speed);
            WasTransformed = true;
        }
        
        // handle mouse input for camera rotation if middle mouse is pressed
        if (lastCapture != null)
        {
            // Reached only once a previous capture exists, so the first active frame never
            // rotates.
            var delta = capture.Delta(lastCapture);
            if (capture.IsPressed(MouseButton.Middle))
            {
                // Vertical mouse motion turns about X and horizontal motion about Y, each scaled
                // by RotationSpeed and frame time.
                Transform.Rotation -= new Vector3(
                    delta.Position.Y * RotationSpeed * Engine.Time.DeltaSeconds,
                    delta.Position.X * RotationSpeed * Engine.Time.DeltaSeconds,
                    0f
                );

                WasTransformed = true;
            }
            
            if (delta.Scroll != 0)
            {
                // Not scaled by frame time: a scroll delta of 120 moves the camera 2 units
                // forward.
                Transform.Position += Transform.Forward * 2f * (delta.Scroll / 120f);
                WasTransformed = true;
            }
        }
        
        lastCapture = capture;
    }
}
