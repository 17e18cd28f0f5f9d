namespace Lycoris.Discovery.Annotations;

/// <summary>
/// The object's factory fills this field on construction: a component field with a new component
/// on the object, a game object field with a new child.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoAttachedAttribute : Attribute
{
}
