using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// Finds, reads and writes fields of any visibility, searching the base classes too.
/// </summary>
public static class Fields
{
    private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The nearest field of that name, instance or static, from the type up through its bases.
    /// Throws MissingFieldException when there is none.
    /// </summary>
    public static FieldInfo Find(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var field = t.GetField(name, Declared | BindingFlags.Instance | BindingFlags.Static);
            if (field != null)
                return field;
        }

        throw new MissingFieldException(type.FullName, name);
    }

    public static FieldInfo Find<TDeclaring>(string name) => Find(typeof(TDeclaring), name);

    public static T Read<T>(object instance, string name) => (T)Find(instance.GetType(), name).GetValue(instance)!;

    /// <summary>
    /// The value is converted to the field's type, so e.g. an enum of another type with the same
    /// numbers can be written into a library's internal enum field.
    /// </summary>
    public static void Write(object instance, string name, object? value)
    {
        var field = Find(instance.GetType(), name);
        field.SetValue(instance, Conversions.Coerce(value, field.FieldType));
    }

    /// <summary>
    /// Instance fields carrying the attribute, including private ones declared by base classes.
    /// </summary>
    public static IEnumerable<FieldInfo> FindAllWith<TAttr>(Type type) where TAttr : Attribute
    {
        for (var t = type; t != null; t = t.BaseType)
            foreach (var field in t.GetFields(Declared | BindingFlags.Instance))
                if (field.IsDefined(typeof(TAttr), false))
                    yield return field;
    }
}
