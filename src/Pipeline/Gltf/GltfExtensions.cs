/*
 * Stores raw extension values and converts one to a requested type by serializing it back to JSON.
 */
using System.Text.Json;

namespace Lycoris.Pipeline.Gltf;

public class GltfExtensions : Dictionary<string, object>
{
    public T? Get<T>(string key)
    {
        if (TryGetValue(key, out object? value))
        {
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value));
        }

        return default;
    }
}
