namespace Lycoris.Discovery.Annotations;

/// <summary>
/// Hides a component type from the editor, or, with member names, only those inherited members.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ExcludeInUIAttribute(params string[] memberNames) : Attribute
{
    public string[] MemberNames { get; } = memberNames;
}
