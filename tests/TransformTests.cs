/*
 * Unit tests for transform behaviour. They check world position, rotation, scale and direction
 * vectors through parent chains, Euler and quaternion readback, parent flags, and change events.
 * Tests that create game objects go through the engine fixture; the others build Transform3 and
 * Transform4 directly.
 */
using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Core.Object.Attributes;
using Microsoft.Xna.Framework;
using Xunit;

namespace Lycoris.Tests;

[Collection("Engine")]
public class TransformTests(EngineFixture fixture)
{
    /// <summary>
    /// Compares with a distance tolerance of 1e-3, because rotated vectors only come within float
    /// rounding of their exact values.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, was {actual}");

    /// <summary>
    /// Reads the vector as degrees with X as pitch, Y as yaw and Z as roll, the same layout the
    /// Rotation properties use.
    /// </summary>
    private static Vector3 Turned(Vector3 direction, Vector3 degrees) => Vector3.Transform(direction,
        Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(degrees.Y), MathHelper.ToRadians(degrees.X), MathHelper.ToRadians(degrees.Z)));

    [Fact]
    public void ChildFollowsItsQuaternionParent()
    {
        // Creation and mutation happen inside fixture.Run, and the results are asserted outside
        // it.
        var (parent, child, changes) = fixture.Run(() =>
        {
            var p = GameObject.Create<GameObject>(Attributes.Of((GameObject.Props.UseQuaternionTransform, true)));
            var c = p.Instantiate<GameObject>();
            var seen = new List<Transform.ChangeType>();
            // Subscribes before the parent is mutated, so the parent's three changes are recorded
            // ahead of the child's own change.
            c.Transform.OnChange += (type, _) => seen.Add(type);
            p.Transform.Position = new Vector3(10, 0, 0);
            p.Transform.Rotation = new Vector3(0, 90, 0);
            p.Transform.Scale = new Vector3(2);
            c.Transform.Position = new Vector3(1, 0, 0);
            return (p, c, seen);
        });

        Assert.IsType<Transform4>(parent.Transform);
        Assert.IsType<Transform3>(child.Transform);
        // Once the object exists, the quaternion choice is expected to be read-only.
        Assert.Throws<System.Data.ReadOnlyException>(() => parent.Attributes.Put(GameObject.Props.UseQuaternionTransform, false));
        // Traced: the local (1,0,0) is scaled by 2 to (2,0,0), then yawed 90° to (0,0,-2), then
        // moved by (10,0,0) to give (10,0,-2).
        Near(new Vector3(10, 0, -2), child.Transform.WorldPosition);
        Near(new Vector3(-1, 0, 0), parent.Transform.Forward);
        Near(new Vector3(-1, 0, 0), child.Transform.Forward);
        Near(new Vector3(0, 90, 0), child.Transform.WorldRotation);
        Near(new Vector3(10, 0, -2), child.Transform.World.Translation);
        Assert.Equal([Transform.ChangeType.Parent, Transform.ChangeType.Parent, Transform.ChangeType.Parent, Transform.ChangeType.Position], changes);
        // Destroying the object also goes through the fixture so the engine state stays consistent
        // for later tests.
        fixture.Run(() => GameObject.Destroy(parent));
    }

    /// <summary>
    /// Covers one Euler (Transform3) case and one quaternion (Transform4) case.
    /// </summary>
    public static TheoryData<bool, float, float, float> Rotations => new()
    {
        { false, 30, 0, 60 }, { true, 10, 20, 30 },
    };

    [Theory]
    [MemberData(nameof(Rotations))]
    public void RotationReadsBackAndTurnsForwardAndUp(bool quaternion, float x, float y, float z)
    {
        Transform transform = quaternion ? new Transform4() : new Transform3();
        var rotation = new Vector3(x, y, z);
        transform.Rotation = rotation;

        Near(rotation, transform.Rotation);
        Near(Turned(Vector3.Forward, rotation), transform.Forward);
        Near(Turned(Vector3.Up, rotation), transform.Up);
    }

    [Fact]
    public void EulerAnglesAtGimbalLockKeepTheOrientation()
    {
        // A pitch of 90° is gimbal lock, where yaw and roll collapse into one axis. Forward
        // (0,0,-1) turns to Up, and Up turns to Backward.
        var parent = new Transform4 { Rotation = new Vector3(90, 0, 0) };
        var child = new Transform3();
        child.SetParent(parent, TransformFlag.All);
        var copy = new Transform3();
        // Sets a quaternion on an Euler transform, which must keep the orientation exactly.
        copy.SetRotation(Quaternion.CreateFromYawPitchRoll(0.5f, 0.3f, 1f));

        Near(Vector3.Up, parent.Forward);
        Near(Vector3.Up, child.Forward);
        Near(Vector3.Backward, child.Up);
        Near(Vector3.Transform(Vector3.Forward, Quaternion.CreateFromYawPitchRoll(0.5f, 0.3f, 1f)), copy.Forward);
        Near(Vector3.Transform(Vector3.Up, Quaternion.CreateFromYawPitchRoll(0.5f, 0.3f, 1f)), copy.Up);
    }

    [Theory]
    [InlineData(TransformFlag.None, false, 1, 0, 0, 1)]
    [InlineData(TransformFlag.MatchPosition, false, 5, -2, 0, 1)]
    [InlineData(TransformFlag.MatchRotation, false, 1, 0, 90, 1)]
    [InlineData(TransformFlag.MatchScale, false, 1, 0, 0, 2)]
    [InlineData(TransformFlag.All, true, 5, -2, 90, 2)]
    public void ParentPropertiesPassOnlyAsTheFlagsSay(TransformFlag flags, bool quaternion, float x, float z, float yaw, float scale)
    {
        // With yaw 90° and scale 2, the child's local (1,0,0) becomes (5,0,-2) when it follows the
        // parent matrix.
        var parent = new Transform3 { Position = new Vector3(5, 0, 0), Rotation = new Vector3(0, 90, 0), Scale = new Vector3(2) };
        Transform child = quaternion ? new Transform4() : new Transform3();
        child.Position = new Vector3(1, 0, 0);
        child.SetParent(parent, flags);

        // MatchPosition applies the parent's full matrix to the position, so the expected x and z
        // include its rotation and scale.
        Near(new Vector3(x, 0, z), child.WorldPosition);
        Near(new Vector3(0, yaw, 0), child.WorldRotation);
        Near(new Vector3(scale), child.WorldScale);
        Near(Turned(Vector3.Forward, new Vector3(0, yaw, 0)), child.Forward);
    }

    [Fact]
    public void ChangesAreRaisedForOwnAndParentChangesUntilUnparented()
    {
        var parent = new Transform4();
        var child = new Transform3();
        var seen = new List<(Transform.ChangeType, Transform)>();
        child.SetParent(parent, TransformFlag.All);
        child.OnChange += (type, source) => seen.Add((type, source));

        child.Position = Vector3.One;
        child.Rotation = Vector3.One;
        child.Scale = Vector3.One;
        // A parent change is reported as Parent with the child as the source, not the parent.
        parent.SetRotation(Quaternion.Identity);
        // Unparenting raises one final Parent event. After that, the parent's Position change is
        // no longer seen.
        child.SetParent(null, TransformFlag.None);
        parent.Position = Vector3.One;

        Assert.Equal([
            (Transform.ChangeType.Position, child), (Transform.ChangeType.Rotation, child), (Transform.ChangeType.Scale, child),
            (Transform.ChangeType.Parent, child), (Transform.ChangeType.Parent, child)
        ], seen);
    }
}
