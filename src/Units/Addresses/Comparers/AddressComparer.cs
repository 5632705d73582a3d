/*
 * Orders addresses with main addresses first and then by description, compared ordinally and
 * ignoring case. It is used through the shared Instance because the constructor is private.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Addresses.Models;

namespace welbeTra.Core.Units.Addresses.Comparers
{
    public class AddressComparer : IComparer<AddressPOCO>
    {
        private AddressComparer()
        {
            
        }

        public int Compare(AddressPOCO x, AddressPOCO y)
        {
            // x is checked for null before y, so two nulls also give -1.
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Example: main "Work" and non-main "Attic" gives -1, so the main address wins even
            // though "Attic" sorts first alphabetically.
            if (x.IsMain != y.IsMain) return x.IsMain ? -1 : 1;

            return string.Compare(x.Description, y.Description, StringComparison.OrdinalIgnoreCase);
        }

        public static IComparer<AddressPOCO> Instance { get; } = new AddressComparer();
    }
}
