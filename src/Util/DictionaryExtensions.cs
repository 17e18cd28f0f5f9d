/*
 * Dictionary lookup that creates and stores a value only when the key is missing.
 */
namespace Lycoris.Util;

public static class DictionaryExtensions
{
    public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
        Func<TValue> valueFactory)
    {
        return dictionary.GetOrAdd(key, _ => valueFactory());
    }

    public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
        Func<TKey, TValue> valueFactory)
    {
        if (dictionary.TryGetValue(key, out var item))
        {
            return item;
        }

        // The factory runs only on a miss, and its result is stored and returned even if null.
        item = valueFactory(key);
        dictionary[key] = item;
        return item;
    }
}
