/*
 * Orders ServicePOCO items by name using ordinal, case-insensitive comparison, through one shared
 * instance because the constructor is private.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.Comparers
{
    public class ServiceComparer: IComparer<ServicePOCO>
    {
        public static IComparer<ServicePOCO> Instance { get; } = new ServiceComparer();

        ServiceComparer() { }

        public int Compare(ServicePOCO x, ServicePOCO y)
        {
            // Null x is checked first, so it sorts before y whatever y is.
            if (x == null) return -1;
            if (y == null) return 1;

            return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
