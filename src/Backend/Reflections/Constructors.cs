using System.Reflection;
using Lycoris.Backend.Attributes;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// Creates instances through constructors of any visibility.
/// </summary>
public static class Constructors
{
    private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// An interface marked [NeedsMixin] is built as its implementing class, found the way
    /// <see cref="ConstructImplementation{T}"/> finds one.
    /// </summary>
    public static object Construct(Type type, params object?[] args)
    {
        if (type.IsInterface && type.IsDefined(typeof(NeedsMixinAttribute), false))
            type = Implementation(type);
        return Activator.CreateInstance(type, AnyInstance, null, args, null)!;
    }

    public static T Construct<T>(params object[] args) => (T)Construct(typeof(T), args);

    /// <summary>
    /// Builds the first concrete class deriving from or implementing T.
    /// </summary>
    public static T ConstructImplementation<T>() => (T)Construct(Implementation(typeof(T)));

    /// <summary>
    /// Throws MissingMethodException when no such constructor exists.
    /// </summary>
    public static ConstructorInfo Find(Type type, int parameterCount, BindingFlags flags) =>
        type.GetConstructors(flags).FirstOrDefault(c => c.GetParameters().Length == parameterCount)
        ?? throw new MissingMethodException(type.FullName, ".ctor");

    private static Type Implementation(Type type) =>
        Classes.FindAllInheriting(type, InheritFlags.None).FirstOrDefault()
        ?? throw new TypeLoadException($"No class implements {type.FullName}");
}
