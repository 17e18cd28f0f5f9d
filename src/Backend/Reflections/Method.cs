using System.Reflection;

namespace Lycoris.Backend.Reflections;

/// <summary>
/// An instance method found by name; arguments are converted to its parameter types.
/// </summary>
public class Method
{
    private readonly MethodInfo method;

    internal Method(MethodInfo method) => this.method = method;

    /// <summary>
    /// Values of ref and out parameters are written back into <paramref name="args"/>.
    /// </summary>
    public object? Invoke(object target, params object?[] args) =>
        method.Invoke(target, Conversions.CoerceAll(method, args));
}
