/*
 * Orders daily earnings rows by department name alone, using ordinal comparison through one shared
 * instance.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Reports.Models;

namespace welbeTra.Core.Units.Reports
{
    public class DailyEarningsComparer : IComparer<DailyEarningsPOCO>
    {
        /// <summary>
        /// The private constructor makes Instance the only way to obtain this comparer.
        /// </summary>
        private DailyEarningsComparer() { }

        public static IComparer<DailyEarningsPOCO> Instance { get; } = new DailyEarningsComparer();
        /// <summary>
        /// A null row compares as a null name, and nulls sort before any name. Ordinal comparison
        /// puts "Zeta" before "alpha" because uppercase character codes are lower.
        /// </summary>
        public int Compare(DailyEarningsPOCO x, DailyEarningsPOCO y) =>
            //- Only departments names comparison
            string.Compare(x?.DepartmentName, y?.DepartmentName, System.StringComparison.Ordinal);
    }
}
