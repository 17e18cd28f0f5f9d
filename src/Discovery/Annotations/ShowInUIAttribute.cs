namespace Lycoris.Discovery.Annotations;

/// <summary>
/// Shows a member or type in the editor's inspector. The name is an ImGui-style "label##id", the
/// hint picks the widget, and Order sets its position (higher first).
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field)]
public class ShowInUIAttribute(string? name = null, PropertyHint hint = PropertyHint.None) : Attribute
{
    public ShowInUIAttribute(PropertyHint hint) : this(null, hint)
    {
    }

    public string? Name { get; } = name;
    public PropertyHint Hint { get; } = hint;
    public int Order { get; set; } = Lycoris.Discovery.Order.Default;
}
