namespace Lycoris.Backend.Reflections;

/// <summary>
/// Options of <see cref="Classes.FindAllInheriting{T}"/>; None finds the concrete classes only.
/// </summary>
[Flags]
public enum InheritFlags
{
    None = 0
}
