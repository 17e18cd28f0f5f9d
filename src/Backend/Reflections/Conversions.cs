namespace Lycoris.Backend.Reflections;

/// <summary>
/// Fits values to the types reflection expects, e.g. an int or another enum into an enum parameter
/// of a library's internal enum type.
/// </summary>
internal static class Conversions
{
    public static object? Coerce(object? value, Type type)
    {
        // A by-reference parameter (ref/out) takes a value of its element type.
        if (type.IsByRef)
            type = type.GetElementType()!;
        if (value == null || type.IsInstanceOfType(value))
            return value;
        return type.IsEnum ? Enum.ToObject(type, Convert.ToInt64(value)) : Convert.ChangeType(value, type);
    }

    /// <summary>
    /// Converts the arguments in place, so values written back to ref and out parameters land in
    /// the caller's array.
    /// </summary>
    public static object?[] CoerceAll(System.Reflection.MethodBase method, object?[] args)
    {
        var parameters = method.GetParameters();
        for (var i = 0; i < args.Length && i < parameters.Length; i++)
            args[i] = Coerce(args[i], parameters[i].ParameterType);
        return args;
    }
}
