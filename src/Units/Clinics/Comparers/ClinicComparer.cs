/*
 * Orders ClinicPOCO items by Name with case-insensitive ordinal comparison, through one shared
 * instance exposed by Instance, since the constructor is private.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.Comparers
{
    public class ClinicComparer : IComparer<ClinicPOCO>
    {

        public static IComparer<ClinicPOCO> Instance { get; } = new ClinicComparer();
     
        private ClinicComparer() { }

        public int Compare(ClinicPOCO x, ClinicPOCO y)
        {
            // A null x sorts ahead of y; only after that check is a null y placed after x.
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
