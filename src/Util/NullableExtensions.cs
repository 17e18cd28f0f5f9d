/*
 * Runs an action on a value only when it is not null, with one overload for nullable structs,
 * which passes .Value, and one for classes.
 */
using System;

namespace Lycoris.Util;

public static class NullableExtensions
{
    public static void Apply<T>(this T? nullable, Action<T> action)
        where T : struct
    {
        if (nullable != null)
        {
            action(nullable.Value);
        }
    }

    public static void Apply<T>(this T nullable, Action<T> action)
        where T : class
    {
        if (nullable != null)
        {
            action(nullable);
        }
    }
}
