using System;
using System.Collections.Generic;

namespace welbeTra.Core.Common.Extensions
{
    /// <summary>
    /// Helpers for binary search over any sorted IList&lt;T&gt;, with the ordering supplied by the
    /// caller's comparer.
    /// </summary>
    public static class BinarySearchExtensions
    {
        /// <summary>
        /// Searches the whole list. The list must already be sorted by the same comparer, or the
        /// result means nothing.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> items, T value, IComparer<T> comparer)
        {
            return BinarySearch(items, 0, items.Count, value, comparer);
        }

        /// <summary>
        /// Exclusively Searches the specified portion of a sorted list for a specific item and returns the bitwise inverse of 
        /// the 0-based index of that item within the entire list. If the item is not found, the negative number returned 
        /// will be the bitwise inverse of the 0-based index of the item that should immediately follow the searched item if the 
        /// searched item were to be inserted into the sorted list.
        /// </summary>
        /// <typeparam name="T">The type of item in the list and the type of item being searched for.</typeparam>
        /// <param name="items">The sorted list to be searched.</param>
        /// <param name="startIndex">The 0-based start-index of the section of the list to search within.</param>
        /// <param name="length">The length of the section to be searched.</param>
        /// <param name="value">The value for which to search.</param>
        /// <param name="comparer">Comparer of objects is List.</param>
        /// <returns>The bitwise inverse of the index of the item if it is found, otherwise the bitwise inverse of the 
        /// 0-based index of the item that should immediately follow the searched item if the 
        /// searched item were to be inserted into the sorted list.</returns>
        static int BinarySearch<T>(IList<T> items, int startIndex, int length, T value, IComparer<T> comparer)
        {
            // min and max are inclusive bounds. For an empty section, max is min - 1, so the loop
            // never runs and ~startIndex is returned.
            int min = startIndex;
            int max = startIndex + length - 1;

            while (min <= max)
            {
                // Taking half the distance from min, rather than (min + max) / 2, keeps the sum
                // from overflowing int on very large indexes. For example, min 4 and max 9 give
                // mid 4 + (5 >> 1) = 6.
                int mid = min + ((max - min) >> 1);
                int comparison = comparer.Compare(items[mid], value);

                // The result is negative whether or not the item is found, so a caller must apply
                // ~ to get back an index.
                if (comparison == 0) { return ~mid; }
                else if (comparison < 0) { min = mid + 1; }
                else { max = mid - 1; }
            }

            // When the loop ends, min is the insertion point. For example, searching 5 in [1, 3,
            // 7] ends with min 2, so the result is ~2 = -3.
            return ~min;
        }
    }
}
