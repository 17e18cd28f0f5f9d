/*
 * Adds LINQ-style helpers: SelectNotNull maps each element and yields only non-null results, and
 * ForEach runs an action on each element. The public SelectNotNull methods hand off to private
 * iterator methods, so their argument checks and the mapping wait until enumeration, while ForEach
 * validates and runs at once. The index overloads count every source element, whether dropped or
 * not.
 */
namespace Lycoris.Util;

public static class EnumerableExtensions
{
    /// <summary>
    /// Example: ["a", null, "b"] with s =&gt; s yields "a" and "b"; for a value-type TResult
    /// nothing is dropped, since its results are never null.
    /// </summary>
    public static IEnumerable<TResult> SelectNotNull<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> transformer)
    {
        return SelectNotNullIterator(source, transformer);
    }

    /// <summary>
    /// Indices follow the source: ["x", null, "y"] with (s, i) =&gt; s == null ? null : s + i
    /// yields "x0" and "y2".
    /// </summary>
    public static IEnumerable<TResult> SelectNotNull<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> transformer)
    {
        return SelectNotNullIterator(source, transformer);
    }

    /// <summary>
    /// Performs the one passed in action for each element in this enumerable collection.
    /// </summary>
    /// <param name="source">The collection to call upon.</param>
    /// <param name="action">The action to execute for each element.</param>
    /// <typeparam name="TSource">Input and output value-type or -class for elements in the collection.</typeparam>
    public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
    {
        if (source == null) {
            throw new ArgumentNullException("source");
        }
        if (action == null) {
            throw new ArgumentNullException("action");
        }
        foreach (TSource item in source) {
            action(item);
        }
    }

    /// <inheritdoc cref="ForEach{TSource}(System.Collections.Generic.IEnumerable{TSource},System.Action{TSource})"/>
    public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource, int> action)
    {
        if (source == null) {
            throw new ArgumentNullException("source");
        }
        if (action == null) {
            throw new ArgumentNullException("action");
        }
        // Starting at -1 makes the first element index 0, and checked makes the count throw
        // OverflowException past int.MaxValue instead of wrapping to a negative number.
        int index = -1;
        foreach (TSource item in source) {
            checked {
                ++index;
            }
            action(item, index);
        }
    }
    
    private static IEnumerable<TResult> SelectNotNullIterator<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, int, TResult?> selector) {
        if (source == null) {
            throw new ArgumentNullException("source");
        }
        if (selector == null) {
            throw new ArgumentNullException("selector");
        }
        int index = -1;
        foreach (TSource item in source) {
            checked {
                ++index;
            }
            TResult result = selector(item, index);
            if (result != null) {
                yield return result;
            }
        }
    }

    private static IEnumerable<TResult> SelectNotNullIterator<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, TResult?> selector)
    {
        if (source == null) {
            throw new ArgumentNullException("source");
        }
        if (selector == null) {
            throw new ArgumentNullException("selector");
        }
        foreach (TSource item in source) {
            TResult result = selector(item);
            if (result != null) {
                yield return result;
            }
        }
    }
}
