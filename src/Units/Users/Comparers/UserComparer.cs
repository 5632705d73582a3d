/*
 * Orders UserPOCO items by Name, comparing ordinally and ignoring case, and sorts a null item
 * first; the constructor is private, so callers use the single Instance.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Comparers
{
    public class UserComparer : IComparer<UserPOCO>
    {
        UserComparer() { }
           
        public int Compare(UserPOCO x, UserPOCO y)
        {
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            // Example: "ann" and "Ann" compare as 0, so they count as equal when sorting.
            return string.Compare(x.Name, y.Name, System.StringComparison.OrdinalIgnoreCase);
        }

        public static IComparer<UserPOCO> Instance { get; } = new UserComparer();
    }
}
