/*
 * Orders cities by their NameUa value, with null cities placed first.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.Comparers
{
    public class CityComparer : IComparer<CityPOCO>
    {
        /// <summary>
        /// The constructor is private, so Instance is the only comparer there is.
        /// </summary>
        private CityComparer()
        {
        }

        public static IComparer<CityPOCO> Instance { get; } = new CityComparer();


        /// <summary>
        /// Two null cities give -1 rather than 0. The ordinal comparison orders by character codes,
        /// not by culture. A null NameUa sorts before any non-null name.
        /// </summary>
        public int Compare(CityPOCO x, CityPOCO y)
        {
            if (x == null)
                return -1;

            if (y == null)
                return 1;

            return String.Compare(x.NameUa, y.NameUa, StringComparison.Ordinal);
        }
    }
}
