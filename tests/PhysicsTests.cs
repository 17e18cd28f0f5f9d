/*
 * Builds cameras, sprites and boxes through small helpers, lets the engine run frames, and checks
 * rigid-body motion, collider sizing, raycasts and debug outlines. All objects share one scene
 * with the other "Engine" tests, so boxes are placed at distinct Y or Z offsets, hits are filtered
 * to the test's own colliders, and every test destroys its objects in a finally block.
 */
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Lycoris.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class PhysicsTests(EngineFixture fixture)
{
    [Fact]
    public void SpriteBodyFollowsSpriteFallsMovesAndIsHitByCameraRay()
    {
        // Adding RigidBody2D yields a RigidBody2DComponent, and the sprite then carries a
        // BoxCollider2D sized from its texture, 16 by 8 here.
        var (eye, sprite, body) = fixture.Run(() =>
        {
            var eye = CreateCamera();
            var sprite = CreateSprite(16, 8);
            return (eye, sprite, sprite.AddComponent<RigidBody2D>());
        });
        try
        {
            fixture.Frames(10);
            var x = fixture.Run(() =>
            {
                Assert.IsType<RigidBody2DComponent>(body);
                Assert.IsType<BoxCollider2DComponent>(sprite.FindComponent<BoxCollider2D>());
                Assert.Equal(new Size(16, 8), sprite.FindComponent<BoxCollider2D>().Size);
                // After ten frames the body has fallen below the origin and is still moving
                // downward.
                Assert.True(sprite.Transform.Position.Y < 0);
                Assert.True(body.Velocity.Y < 0);

                // The texture is swapped to 32 by 8 here; the collider only shows the new size
                // after the following frames.
                sprite.Renderer.Sprite = Sprite.Of(Engine.Graphics.CreateTextureS(32, 8));
                var x = sprite.Transform.Position.X;
                body.Move(3, 0);
                // Move shifts the transform at once, with no frame in between.
                Assert.Equal(x + 3, sprite.Transform.Position.X, 4);
                body.Mass = 2;
                body.ApplyForce(new Vector2(20, 0));
                // A force of 20 on mass 2 gives velocity X 10 right away, that is, force divided
                // by mass.
                Assert.Equal(10, body.Velocity.X, 4);
                // Returned so the later block can check that the body kept moving right.
                return x + 3;
            });
            fixture.Frames(10);
            fixture.Run(() =>
            {
                var collider = sprite.FindComponent<BoxCollider2D>();
                Assert.Equal(new Size(32, 8), collider.Size);
                Assert.True(sprite.Transform.Position.X > x);

                var viewport = Engine.Graphics.Device.Viewport;
                // Projects the sprite's world position to a screen pixel, so a ray built from that
                // pixel should pass through the sprite.
                var onSprite = viewport.Project(sprite.Transform.WorldPosition, eye.Camera.ProjectionMatrix,
                    eye.Camera.ViewMatrix, Matrix.Identity);
                Assert.True(Engine.Physics.Raycast(eye.Camera.ScreenPointToRay(new Vector2(onSprite.X, onSprite.Y)), out var hit));
                Assert.Same(collider, hit.Collider);
                // The screen corner lies far from the sprite, so no hit there may name its
                // collider.
                Assert.DoesNotContain(Engine.Physics.RaycastAll(eye.Camera.ScreenPointToRay(Vector2.Zero)),
                    h => h.Collider == collider);
            });
        }
        finally
        {
            Destroy(eye, sprite);
        }
    }

    [Fact]
    public void StaticSpriteKeepsItsColliderSize()
    {
        var sprite = fixture.Run(() =>
        {
            var sprite = CreateSprite(16, 8);
            sprite.IsStatic = true;
            return sprite;
        });
        try
        {
            fixture.Frames(2);
            fixture.Run(() => sprite.Renderer.Sprite = Sprite.Of(Engine.Graphics.CreateTextureS(32, 32)));
            fixture.Frames(2);
            // Marked static, the collider keeps the size taken from the first 16 by 8 texture
            // after the texture changes.
            Assert.Equal(new Size(16, 8), fixture.Run(() => sprite.FindComponent<BoxCollider2D>().Size));
        }
        finally
        {
            Destroy(sprite);
        }
    }

    [Fact]
    public void DisabledObjectsColliderIsNotHit()
    {
        var box = fixture.Run(() => CreateBox(new Vector3(0, -200, 0), Vector3.One));
        // A ray along Z from 10 to -10 through the box's centre; only hits on this box's collider
        // count.
        bool Hit() => fixture.Run(() => Engine.Physics.RaycastAll(new Vector3(0, -200, 10), new Vector3(0, -200, -10))
            .Any(h => h.Collider == box.FindComponent<BoxCollider>()));
        try
        {
            fixture.Frames(1);
            Assert.True(Hit());
            fixture.Run(() => GameObject.Disable(box));
            fixture.Frames(1);
            Assert.False(Hit());
            fixture.Run(() => GameObject.Enable(box));
            fixture.Frames(1);
            Assert.True(Hit());
        }
        finally
        {
            Destroy(box);
        }
    }

    /// <summary>
    /// The box spans X 9 to 11. Row 1 enters at X 9, 9 units from the start. Row 2 passes above the
    /// box at Y 1.5. Row 3 stops at X 5, short of the box. Row 4 starts inside the box and reports
    /// its start point, X 10, at distance 0.
    /// </summary>
    [Theory]
    [InlineData(0, 0.8f, 20, 0.8f, 9f)]
    [InlineData(0, 1.5f, 20, 1.5f, null)]
    [InlineData(0, 0, 5, 0, null)]
    [InlineData(10, 0.5f, 30, 0.5f, 10f)]
    public void RayHitsScaledBoxOnlyWhereItCrossesIt(float fromX, float fromY, float toX, float toY, float? hitX)
    {
        // The box spans 9..11 in X and -1..1 in Y and Z; the rays run at Z = 300, out of other tests' way.
        var box = fixture.Run(() => CreateBox(new Vector3(10, 0, 300), new Vector3(2)));
        try
        {
            fixture.Frames(1);
            var hit = fixture.Run(() => Engine.Physics.RaycastAll(new Vector3(fromX, fromY, 300), new Vector3(toX, toY, 300))
                .FirstOrDefault(h => h.Collider == box.FindComponent<BoxCollider>()));
            Assert.Equal(hitX, hit?.HitPoint.X);
            // The rays run along +X, so the distance is the hit X minus the start X.
            if (hit != null) Assert.Equal(hitX.Value - fromX, hit.Distance, 4);
        }
        finally
        {
            Destroy(box);
        }
    }

    [Fact]
    public void RaycastAllListsNearestFirst()
    {
        // Scale 1 gives half-width 0.5, so the near faces are at 9.5, 19.5 and 29.5, in creation
        // order 30, 10, 20.
        var boxes = fixture.Run(() => new[] { 30, 10, 20 }.Select(x => CreateBox(new Vector3(x, 500, 0), Vector3.One)).ToArray());
        try
        {
            fixture.Frames(1);
            fixture.Run(() =>
            {
                var hits = Engine.Physics.RaycastAll(new Ray(new Vector3(0, 500, 0), Vector3.UnitX));
                var colliders = boxes.Select(b => b.FindComponent<BoxCollider>()).ToArray();
                // Only this test's boxes are kept, since other objects in the scene may lie on the
                // ray.
                var mine = hits.Where(h => colliders.Contains(h.Collider)).ToList();
                // Nearest first means box 10, then 20, then 30, which is array order 1, 2, 0.
                Assert.Equal([colliders[1], colliders[2], colliders[0]], mine.Select(h => h.Collider));
                Assert.Equal([9.5f, 19.5f, 29.5f], mine.Select(h => h.Distance));
                Assert.True(Engine.Physics.Raycast(new Ray(new Vector3(0, 500, 0), Vector3.UnitX), out var nearest));
                Assert.Same(boxes[1].FindComponent<BoxCollider>(), nearest.Collider);
            });
        }
        finally
        {
            Destroy(boxes);
        }
    }

    [Fact]
    public void DebugDrawingDrawsColliderOutlines()
    {
        var (eye, sprite) = fixture.Run(() => (CreateCamera(), CreateSprite(40, 20)));
        try
        {
            fixture.Frames(2);
            var edge = fixture.Run(() =>
            {
                Engine.Physics.Settings.Debug = true;
                // X 20 is the right edge of the 40-wide collider around the origin, projected to
                // the pixel where the outline should be drawn.
                return Engine.Graphics.Device.Viewport.Project(new Vector3(20, 0, 0), eye.Camera.ProjectionMatrix,
                    eye.Camera.ViewMatrix, Matrix.Identity);
            });
            fixture.Frames(2);
            // Five pixels around the projected edge allow for rounding in the projection; the
            // sprite itself is hidden, so only the outline can be green there.
            var pixels = Enumerable.Range(-2, 5).Select(d => fixture.Pixel((int)edge.X + d, (int)edge.Y)).ToArray();
            Assert.Contains(pixels, p => p.G > 100 && p.R < 100 && p.B < 100);
        }
        finally
        {
            fixture.Run(() => Engine.Physics.Settings.Debug = false);
            Destroy(eye, sprite);
        }
    }

    /// <summary>
    /// Placed on the Z axis 50 units out and made the current camera, so projections and screen
    /// rays use it.
    /// </summary>
    private static PhysicsCamera CreateCamera()
    {
        var eye = GameObject.Create<PhysicsCamera>();
        eye.Transform.Position = new Vector3(0, 0, 50);
        Engine.Cameras.Current = eye.Camera;
        return eye;
    }

    private static PhysicsSprite CreateSprite(int width, int height)
    {
        var sprite = GameObject.Create<PhysicsSprite>();
        // Hidden so the sprite's own pixels don't show in the debug outline check.
        sprite.Hidden = true;
        sprite.Renderer.Sprite = Sprite.Of(Engine.Graphics.CreateTextureS(width, height));
        return sprite;
    }

    private static PhysicsObject CreateBox(Vector3 position, Vector3 scale)
    {
        var box = GameObject.Create<PhysicsObject>();
        box.Transform.Position = position;
        box.Transform.Scale = scale;
        box.AddComponent<BoxCollider>();
        return box;
    }

    /// <summary>
    /// Destroys all objects in one Run call.
    /// </summary>
    private void Destroy(params GameObject[] objects) => fixture.Run(() =>
    {
        foreach (var o in objects) GameObject.Destroy(o);
    });
}

public class PhysicsObject : GameObject;

public class PhysicsCamera : GameObject
{
    [AutoAttached] public Camera Camera;
}

/// <summary>
/// Tests look up its collider as BoxCollider2D and expect its size to follow the renderer's
/// texture.
/// </summary>
public class PhysicsSprite : GameObject
{
    [AutoAttached] public SpriteRenderer Renderer;
    [AutoAttached] public SpriteCollider Collider;
}
