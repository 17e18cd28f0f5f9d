/*
 * Converts a JsonNode to a Type chosen at run time, with a generic wrapper that casts the result.
 * A node wrapping a JsonElement is matched by value kind against a fixed set of number, enum,
 * string, date, Guid, char and bool targets. Any other node falls back to its stored value. Pairs
 * not listed end in InvalidOperationException.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lycoris.Pipeline;

public static class JsonConverter
{
    public static object? Convert(this JsonNode node, Type targetType)
    {
        JsonElement element;
        try
        {
            // Any exception here sends the node to the fallback rather than to the kind switch.
            element = node.GetValue<JsonElement>();
        }
        catch (Exception)
        {
            var value = Backend.Reflections.Fields.Read<object>(node, "Value");
            // Enum targets need a string stored value, since it is cast before Enum.Parse; other
            // targets go through ChangeType, so a stored int 2 becomes 2.0 for a double target.
            return targetType.IsEnum ? Enum.Parse(targetType, (string)value) : System.Convert.ChangeType(value, targetType);
        }

        switch (element.ValueKind)
        {
            case JsonValueKind.Number:
                // Nullable targets reuse the getter of their underlying type. A number that does
                // not fit, such as 3.5 for int, makes the getter throw FormatException.
                if (targetType == typeof(int) || targetType == typeof(int?)) return element.GetInt32();
                if (targetType == typeof(long) || targetType == typeof(long?)) return element.GetInt64();
                if (targetType == typeof(double) || targetType == typeof(double?)) return element.GetDouble();
                if (targetType == typeof(short) || targetType == typeof(short?)) return element.GetInt16();
                if (targetType == typeof(decimal) || targetType == typeof(decimal?)) return element.GetDecimal();
                if (targetType == typeof(byte) || targetType == typeof(byte?)) return element.GetByte();
                if (targetType == typeof(float) || targetType == typeof(float?)) return element.GetSingle();
                if (targetType == typeof(uint) || targetType == typeof(uint?)) return element.GetUInt32();
                if (targetType == typeof(ushort) || targetType == typeof(ushort?)) return element.GetUInt16();
                if (targetType == typeof(ulong) || targetType == typeof(ulong?)) return element.GetUInt64();
                if (targetType == typeof(sbyte) || targetType == typeof(sbyte?)) return element.GetSByte();
                break;

            case JsonValueKind.String:
                if (targetType.IsEnum) return Enum.Parse(targetType, element.GetString()!);
                if (targetType == typeof(string)) return element.GetString();
                if (targetType == typeof(DateTime) || targetType == typeof(DateTime?)) return element.GetDateTime();
                if (targetType == typeof(DateTimeOffset) || targetType == typeof(DateTimeOffset?))
                    return element.GetDateTimeOffset();
                if (targetType == typeof(Guid) || targetType == typeof(Guid?)) return element.GetGuid();
                if (targetType == typeof(char) || targetType == typeof(char?))
                {
                    var str = element.GetString();
                    // A string of any other length, such as "ab", falls through to the exception.
                    if (str!.Length == 1) return str[0];
                }

                break;

            case JsonValueKind.True:
            case JsonValueKind.False:
                if (targetType == typeof(bool) || targetType == typeof(bool?)) return element.GetBoolean();
                break;
        }

        // Also reached for the Null, Object, Array and Undefined kinds.
        throw new InvalidOperationException($"Unable to format {element.ValueKind} as {targetType}");
    }

    public static T Convert<T>(this JsonNode node)
    {
        return (T)Convert(node, typeof(T))!;
    }
}
