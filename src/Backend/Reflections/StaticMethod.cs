using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// A static method found by name; arguments are converted to its parameter types.
/// </summary>
public class StaticMethod
{
    private readonly MethodInfo method;

    internal StaticMethod(MethodInfo method) => this.method = method;

    /// <summary>
    /// Values of ref and out parameters are written back into <paramref name="args"/>.
    /// </summary>
    public object? Invoke(params object?[] args) => method.Invoke(null, Conversions.CoerceAll(method, args));
}
