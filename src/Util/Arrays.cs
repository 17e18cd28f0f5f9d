/*
 * Returns a new array one element longer with the item appended; the passed array keeps its
 * length.
 */
namespace Lycoris.Util;

public static class Arrays
{
    public static T[] Add<T>(this T[] array, T item)
    {
        Array.Resize(ref array, array.Length + 1);
        array[^1] = item;
        return array;
    }
}
