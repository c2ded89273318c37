/*
 * Small helpers: joining two arrays, flattening a jagged array in order, and wrapping one element
 * in a new list.
 */
namespace Utils;

internal static class Common
{
    internal static T[] ConcatenateArrays<T>(T[] first, T[] second)
    {
        return first.Concat(second).ToArray();
    }

    internal static T[] ConcatenateArrays<T>(this T[][] arrays)
    {
        return arrays.SelectMany(array => array).ToArray();
    }

    internal static List<T> ListFromSingleElement<T>(T element)
    {
        return new List<T> { element };
    }
}
