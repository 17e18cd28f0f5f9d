namespace Lycoris.Core;

/// <summary>
/// Names an entry of Attributes and the type of its value. A read-only key makes its entry
/// immutable once written.
/// </summary>
public class AttributeKey(string name, Type keyType, bool isReadOnly)
{
    public string Name { get; } = name;
    public Type KeyType { get; } = keyType;
    public bool IsReadOnly { get; } = isReadOnly;

    public static AttributeKey<T> ReadOnly<T>(string name) => new(name, true);

    public override string ToString() => Name;
}

public class AttributeKey<T>(string name, bool isReadOnly = false) : AttributeKey(name, typeof(T), isReadOnly);
