/*
 * Stores a mixed set of values keyed by AttributeKey. Each value is wrapped with the read-only
 * flag its key had when it was written. The typed overloads taking AttributeKey<T> cast the stored
 * object back to T. The untyped indexer, PutUnsafe and Merge instead check the value against the
 * key's KeyType at runtime. Put and PutUnsafe, and so Merge and the indexer setter, refuse to
 * replace an entry already stored as read-only and throw ReadOnlyException instead. Remove and
 * Clear drop entries regardless of the flag.
 */
using System.Data;

namespace Lycoris.Core.Object.Attributes;

public class Attributes
{
    /// <summary>
    /// Each entry pairs the boxed value with the read-only flag taken from its key at write time.
    /// </summary>
    private readonly Dictionary<AttributeKey, Data> data = new();

    /// <summary>
    /// Builds a separate dictionary holding the same entries, so later writes to either instance
    /// leave the other unchanged.
    /// </summary>
    private Attributes(Attributes source)
    {
        data = new Dictionary<AttributeKey, Data>(source.data);
    }

    public Attributes()
    {
    }

    public IEnumerable<AttributeKey> Keys => data.Keys;
    public int Count => data.Count;

    /// <summary>
    /// Entries go through the indexer setter and so through PutUnsafe. A repeated key overwrites
    /// the earlier entry, unless that key is read-only, in which case the second write throws.
    /// </summary>
    public static Attributes Of(params (AttributeKey Key, object Value)[] entries)
    {
        var attributes = new Attributes();
        foreach (var (key, value) in entries) attributes[key] = value;
        return attributes;
    }

    public bool Contains(AttributeKey key) => data.ContainsKey(key);

    /// <summary>
    /// Throws KeyNotFoundException from the dictionary when the key is absent.
    /// </summary>
    public T Get<T>(AttributeKey<T> key) => (T)data[key].Value;

    public T GetOrDefault<T>(AttributeKey<T> key, T defaultValue = default)
    {
        return data.TryGetValue(key, out var value) ? (T)value.Value : defaultValue;
    }

    public bool TryGet<T>(AttributeKey<T> key, out T value)
    {
        value = default;
        if (!data.TryGetValue(key, out var boxed))
            return false;

        value = (T)boxed.Value;
        return true;
    }

    /// <summary>
    ///     Gets existing value or creates a new one with the factory.
    /// </summary>
    public T GetOrAdd<T>(AttributeKey<T> key, Func<T> factory)
    {
        // The factory runs only when the key is absent, and its result is stored directly, without
        // the read-only check, since nothing is being replaced.
        if (TryGet(key, out var value))
            return value;

        var newValue = factory();
        data[key] = new Data(newValue, key.IsReadOnly);
        return newValue;
    }

    public bool Put<T>(AttributeKey<T> key, T value)
    {
        return Put(key, value, out _);
    }

    /// <returns>True if a value was already present.</returns>
    public bool Put<T>(AttributeKey<T> key, T value, out T original)
    {
        var previouslyHadValue = false;
        original = default;
        if (data.TryGetValue(key, out var existing))
        {
            if (existing.IsReadOnly)
                throw new ReadOnlyException($"Cannot modify read-only attribute {key}");
            
            original = (T)existing.Value;
            previouslyHadValue = true;
        }
        // A read-only key can still be written once: the flag is stored with the first value and
        // only blocks later writes.
        data[key] = new Data(value, key.IsReadOnly);
        return previouslyHadValue;
    }
    
    public bool PutUnsafe(AttributeKey key, object value)
    {
        var previouslyHadValue = false;
        // IsInstanceOfType returns false for null, so a null value is rejected here whatever the
        // key type.
        if (!key.KeyType.IsInstanceOfType(value))
        {
            throw new ArgumentException($"Value must be of type {key.KeyType.Name}, instead was {value?.GetType()}");
        }
        if (data.TryGetValue(key, out var existing))
        {
            if (existing.IsReadOnly)
                throw new ReadOnlyException($"Cannot modify read-only attribute {key}");
            
            previouslyHadValue = true;
        }
        data[key] = new Data(value, key.IsReadOnly);
        return previouslyHadValue;
    }

    public void Merge(Attributes attributes)
    {
        // Entries are applied one at a time, so a read-only conflict or a type mismatch throws
        // after earlier keys have already been copied in.
        foreach (var key in attributes.Keys)
        {
            var value = attributes[key];
            PutUnsafe(key, value);
        }
    }

    public void Remove(AttributeKey key)
    {
        data.Remove(key);
    }

    public void Clear()
    {
        data.Clear();
    }

    /// <summary>
    ///     Returns a copy of this attributes object if it contains properties, otherwise returns a new empty instance.
    /// </summary>
    public Attributes Copy()
    {
        if (Count > 0)
            return new Attributes(this);
        return new Attributes();
    }

    public override bool Equals(object obj)
    {
        if (obj is not Attributes other || other.Count != Count)
            return false;

        // Data is a record struct, so != compares both the stored value, by Equals, and the
        // read-only flag.
        foreach (var (key, value) in other.data)
            if (!data.TryGetValue(key, out var myValue))
                return false;
            else if (myValue != value)
                return false;

        return true;
    }

    public override int GetHashCode()
    {
        // Equal instances hold the same keys, whatever their order.
        return data.Keys.Aggregate(0, (hash, key) => hash ^ key.GetHashCode());
    }

    public dynamic this[AttributeKey key]
    {
        get => data[key].Value;
        // Writes through the indexer are checked against KeyType and follow the read-only rule,
        // because they go through PutUnsafe.
        set => PutUnsafe(key, value);
    }

    private readonly record struct Data(object Value, bool IsReadOnly);
}
