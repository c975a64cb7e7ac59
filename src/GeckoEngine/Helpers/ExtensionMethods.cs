/*
 * Inserts an item into an already sorted list at the position BinarySearch finds, and returns that
 * index.
 */
using System.Collections.Generic;

namespace GeckoEngine.Helpers;

public static class ExtensionMethods
{
    public static int AddInPlace<T>(this List<T> list, T item)
    {
        int index = list.BinarySearch(item);
        if (index < 0) index = ~index;
        
        list.Insert(index, item);
        return index;
    }
}
