using Lycoris.Backend.Reflections;

namespace Lycoris.Discovery.Context;

/// <summary>
/// Describes the member being (de)serialized: whether it is read-only and its access level.
/// </summary>
public readonly record struct FieldContext(bool IsReadOnly, Visibility Visibility);
