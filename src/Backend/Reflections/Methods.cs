using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// Finds methods of any visibility by name. Of overloads the first non-generic one is taken.
/// </summary>
public static class Methods
{
    private const BindingFlags AnyVisibility = BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Throws MissingMethodException when the type has no static method of that name.
    /// </summary>
    public static StaticMethod FindStatic(Type type, string name) =>
        new(Find(type, name, BindingFlags.Static | BindingFlags.FlattenHierarchy));

    /// <summary>
    /// Throws MissingMethodException when the type has no instance method of that name.
    /// </summary>
    public static Method Find(Type type, string name) => new(Find(type, name, BindingFlags.Instance));

    private static MethodInfo Find(Type type, string name, BindingFlags flags) =>
        type.GetMethods(flags | AnyVisibility).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition)
        ?? throw new MissingMethodException(type.FullName, name);
}
