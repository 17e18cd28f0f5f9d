using System;

using Microsoft.Xna.Framework;

using Lycoris.Core;
using Lycoris.Core.Object;
using Lycoris.Discovery.Annotations;
using Lycoris.Discovery;
using Lycoris.Discovery.Context;

namespace Lycoris.Core;

/// <summary>
/// Something loaded from a path.
/// </summary>
public interface IResource
{
    public string Path { get; }
}

/// <summary>
/// Bit flags; All combines position, rotation and scale matching.
/// </summary>
[Flags]
public enum TransformFlag
{
    None = 0,
    MatchPosition = 1,
    MatchRotation = 2,
    MatchScale = 4,
    All = MatchPosition | MatchRotation | MatchScale
}

/// <summary>
/// Position, rotation and scale of a game object, relative to its parent as its TransformFlag says.
/// The transform is itself a component. Every change, its own or a parent's, raises OnChange.
/// </summary>
public abstract class Transform : Component
{
    public enum ChangeType
    {
        Position,
        Rotation,
        Scale,
        Parent
    }

    private Vector3 position;
    private Vector3 scale = Vector3.One;

    public event Action<ChangeType, Transform>? OnChange;

    public Transform? Parent { get; private set; }

    /// <summary>
    /// Which of the parent's properties this transform follows.
    /// </summary>
    public new TransformFlag Flags { get; private set; }

    public Vector3 Position
    {
        get => position;
        set
        {
            position = value;
            RaiseChange(ChangeType.Position);
        }
    }

    public Vector3 Scale
    {
        get => scale;
        set
        {
            scale = value;
            RaiseChange(ChangeType.Scale);
        }
    }

    /// <summary>
    /// Local rotation in degrees: X pitch, Y yaw, Z roll.
    /// </summary>
    public abstract Vector3 Rotation { get; set; }

    public abstract Vector3 WorldRotation { get; set; }

    public Vector3 WorldPosition => Follows(TransformFlag.MatchPosition) ? Vector3.Transform(position, Parent!.World) : position;

    public Vector3 WorldScale => Follows(TransformFlag.MatchScale) ? Parent!.WorldScale * scale : scale;

    public Matrix World => Matrix.CreateScale(WorldScale) * CalculateRotationMatrix() * Matrix.CreateTranslation(WorldPosition);

    public Vector3 Forward => Vector3.Normalize(CalculateRotationMatrix().Forward);

    public Vector3 Up => Vector3.Normalize(CalculateRotationMatrix().Up);

    public abstract void SetRotation(Vector3 rotation);

    public abstract void SetRotation(Quaternion rotation);

    /// <summary>
    /// The world rotation as a matrix, used by World, Forward and Up.
    /// </summary>
    protected abstract Matrix CalculateRotationMatrix();

    protected void OnRotationUpdate() => RaiseChange(ChangeType.Rotation);

    internal void SetParent(Transform? parent, TransformFlag flags)
    {
        // A parent's changes are passed on, so children and cameras follow a moving parent.
        if (Parent != null) Parent.OnChange -= OnParentChange;
        Parent = parent;
        Flags = flags;
        if (parent != null) parent.OnChange += OnParentChange;
        RaiseChange(ChangeType.Parent);
    }

    private bool Follows(TransformFlag flag) => Parent != null && Flags.HasFlag(flag);

    private void OnParentChange(ChangeType changeType, Transform parent) => RaiseChange(ChangeType.Parent);

    private void RaiseChange(ChangeType changeType) => OnChange?.Invoke(changeType, this);
}
