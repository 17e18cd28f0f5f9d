using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// Searches the engine's classes and those of the loaded assemblies that reference the engine (a
/// game or its tests). Those assemblies come first, so an implementation a game supplies is found
/// before the engine's own.
/// </summary>
public static class Classes
{
    private static readonly Assembly Engine = typeof(Classes).Assembly;

    public static IEnumerable<Type> GetTypesWithAttribute<TAttr>() where TAttr : Attribute =>
        AllTypes().Where(t => t.IsDefined(typeof(TAttr), false));

    public static IEnumerable<Type> FindAllInheriting<T>(InheritFlags flags) => FindAllInheriting(typeof(T), flags);

    /// <summary>
    /// Classes that can be constructed (not abstract, not open generic) and derive from or implement
    /// the type.
    /// </summary>
    public static IEnumerable<Type> FindAllInheriting(Type type, InheritFlags flags) =>
        AllTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t));

    /// <summary>
    /// Matches the full name or the simple name, public or not. Throws TypeLoadException when the
    /// assembly has no such type.
    /// </summary>
    public static Type GetType(string typeName, Assembly assembly) =>
        TypesOf(assembly).FirstOrDefault(t => t.FullName == typeName || t.Name == typeName)
        ?? throw new TypeLoadException($"{typeName} not found in {assembly.GetName().Name}");

    private static IEnumerable<Type> AllTypes()
    {
        var engineName = Engine.GetName().Name;
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a != Engine && !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == engineName))
            .Append(Engine)
            .SelectMany(TypesOf);
    }

    private static Type[] TypesOf(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // Types whose dependencies cannot be loaded are left out.
            return e.Types.OfType<Type>().ToArray();
        }
    }
}
