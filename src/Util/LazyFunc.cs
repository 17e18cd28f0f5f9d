/*
 * Caches the result of a getter. Once keeps it until Refresh, as does any delay of zero or less.
 * Refreshing fetches again once the given number of seconds has passed since the last fetch.
 */
using System;
using Lycoris.Core.Exception;

namespace Lycoris.Util;

public class LazyFunc<T>
{
    private LazyFunc(float refreshDelay, Func<T> getter)
    {
        this.refreshDelay = refreshDelay;
        this.getter = getter;
    }

    public static LazyFunc<T> Once(Func<T> func)
    {
        return new LazyFunc<T>(-1, func);
    }

    public static LazyFunc<T> Refreshing(float refreshDelay, Func<T> func)
    {
        return new LazyFunc<T>(refreshDelay, func);
    }

    public T Get()
    {
        return Exceptions.ThrowIfNull(GetOrDefault());
    }

    public T? GetOrDefault(T? defaultValue = default)
    {
        // DateTime.Now is read for the expiry check only when a delay is in use.
        if (value != null && (refreshDelay <= 0 ||
            DateTime.Now.Subtract(lastFetch).TotalSeconds < refreshDelay))
        {
            return value ?? defaultValue;
        }

        // Reached on first use, after Refresh, when the delay has passed, or whenever the cached
        // value is null. Example: Refreshing(5, f) called at 0, 3 and 6 seconds runs f at 0 and at
        // 6.
        lastFetch = DateTime.Now;
        value = getter();

        return value ?? defaultValue;
    }

    public void Refresh()
    {
        value = default;
        lastFetch = DateTime.MinValue;
    }
    
    // fields

    private readonly float refreshDelay;
    private readonly Func<T> getter;
    private DateTime lastFetch = DateTime.MinValue;
    private T? value; // nullable since we want lazy evaluation but why not.
}
