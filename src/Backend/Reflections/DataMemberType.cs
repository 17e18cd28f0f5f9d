namespace Lycoris.Backend.Reflections;

/// <summary>
/// The kind of data member: a field or a property.
/// </summary>
public enum DataMemberType
{
    Field,
    Property
}
