using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// Finds and reads properties of any visibility.
/// </summary>
public static class Properties
{
    /// <summary>
    /// Throws MissingMemberException when the type has no property of that name.
    /// </summary>
    public static PropertyInfo Find(Type type, string name) =>
        type.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        ?? throw new MissingMemberException(type.FullName, name);

    public static T Read<T>(object instance, PropertyInfo property) => (T)property.GetValue(instance)!;
}
