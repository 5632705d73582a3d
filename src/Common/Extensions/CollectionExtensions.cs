using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Common.Extensions
{
    /// <summary>
    /// Comparisons between collections that ignore element order.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Returns true if the collections are equal.
        /// </summary>
        /// <typeparam name="T">The collection element type.</typeparam>
        /// <param name="a">A reference to the 'this' collection.</param>
        /// <param name="b">The collection to compare against the 'this' collection.</param>
        /// <returns>True if both collections are the same; false otherwise.</returns>
        public static bool UnorderedEqual<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            // An IList is used as it is; any other sequence is enumerated once into a list, so
            // Count is cheap.
            var list1 = b as IList<T> ?? b?.ToList() ?? new List<T>();
            var list2 = a as IList<T> ?? a?.ToList() ?? new List<T>();

            if (list2.Count != list1.Count)
                return false;

            // Counts each element of a using the element type's default equality and hash code. A
            // null element throws here, because it cannot be a Dictionary key.
            var cnts = new Dictionary<T, int>();
            foreach (var s in list2)
            {
                int val;
                if (cnts.TryGetValue(s, out val))
                {
                    cnts[s] = val + 1;
                }
                else
                {
                    cnts.Add(s, 1);
                }
            }
            foreach (var s in list1)
            {
                int val;
                if (cnts.TryGetValue(s, out val))
                {
                    // An element that occurs more often in b than in a fails as soon as its count
                    // has run out.
                    if (val == 0)
                    {
                        return false;
                    }
                    cnts[s] = val - 1;
                }
                else
                {
                    return false;
                }
            }

            // The counts are all zero exactly when the two lists hold the same elements equally
            // often.
            return cnts.Values.All(c => c == 0);
        }
    }
}
