using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal static class IListExtensions
{
    public static void Swap<T>(this IList<T> list, int firstIndex, int secondIndex)
    {
        // Don't need to do anything if the indices are the same
        if (firstIndex == secondIndex)
        {
            return;
        }

        // Cache the item at the first index and replace the first index item with the item at the second index
        T temporary = list[firstIndex];
        list[firstIndex] = list[secondIndex];

        // Replace the item at the second index with the cached first item
        list[secondIndex] = temporary;
    }
}
