namespace Lycoris.Discovery.Annotations;

/// <summary>
/// Marks a component whose Update may run, and whose fields may refresh, while it is inspected in
/// the editor.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AllowUIUpdateAttribute : Attribute
{
}
