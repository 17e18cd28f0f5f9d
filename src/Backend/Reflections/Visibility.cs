namespace Lycoris.Backend.Reflections;

/// <summary>
/// Access levels of a member, combinable as flags; 0 means none is named.
/// </summary>
[Flags]
public enum Visibility
{
    Public = 1 << 0,
    Internal = 1 << 1,
    Protected = 1 << 2,
    Private = 1 << 3,
    All = Public | Internal | Protected | Private
}
