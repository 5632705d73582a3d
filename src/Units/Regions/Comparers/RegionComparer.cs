/*
 * Orders regions by their Ukrainian name using an ordinal, case-sensitive comparison, through one
 * shared instance.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Regions.Models;

namespace welbeTra.Core.Units.Regions.Comparers
{
    public class RegionComparer : IComparer<RegionPOCO>
    {
        private RegionComparer()
        {
        }

        public static IComparer<RegionPOCO> Instance { get; } = new RegionComparer();


        public int Compare(RegionPOCO x, RegionPOCO y)
        {
            // A null x is checked first and sorts before y, so two nulls also give -1.
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            return String.Compare(x.NameUa, y.NameUa, StringComparison.Ordinal);
        }
    }
}
