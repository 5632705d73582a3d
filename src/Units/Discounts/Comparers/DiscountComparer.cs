/*
 * Orders discounts by name for sorting, through one shared instance; the constructor is private,
 * so Instance is the only way to get one.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.Comparers
{
    public class DiscountComparer : IComparer<DiscountPOCO>
    {
        public static IComparer<DiscountPOCO> Instance { get; } = new DiscountComparer();

        DiscountComparer()
        {
        }

        public int Compare(DiscountPOCO x, DiscountPOCO y)
        {
            // A null x is placed first without looking at y.
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // The comparison is ordinal and ignores case: "abc" against "ABC" gives 0, and "apple"
            // against "Banana" gives a negative value.
            return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
