/*
 * Defines serializers that write a value to a StreamWriter and read it back. The generic form
 * declares typed members and implements the object-based ones by casting, so a value of the wrong
 * type throws on Serialize. The path overload opens the file and disposes the reader when done.
 */
using System.IO;

namespace Lycoris.Pipeline.Serialization;

public interface ICustomSerializer
{
    protected internal void Serialize(object value, StreamWriter outputStream);

    protected internal object? Deserialize(StreamReader inputStream);

    protected internal object? Deserialize(string path)
    {
        using StreamReader reader = new StreamReader(File.OpenRead(path));
        return this.Deserialize(reader);
    }
}

public interface ICustomSerializer<T> : ICustomSerializer
{
    protected internal void Serialize(T value, StreamWriter outputStream);

    protected internal new T? Deserialize(StreamReader inputStream);

    void ICustomSerializer.Serialize(object value, StreamWriter outputStream)
    {
        this.Serialize((T)value, outputStream);
    }

    object? ICustomSerializer.Deserialize(StreamReader inputStream)
    {
        return this.Deserialize(inputStream);
    }
}
