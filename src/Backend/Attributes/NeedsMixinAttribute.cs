namespace Lycoris.Backend.Attributes;

/// <summary>
/// Marks a component interface whose working component is a class implementing it; constructing
/// the interface (e.g. AddComponent) builds that class.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public class NeedsMixinAttribute : Attribute
{
}
