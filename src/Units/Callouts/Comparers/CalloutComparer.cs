using System.Collections.Generic;
using welbeTra.Core.Units.Callouts.Models;

namespace welbeTra.Core.Units.Callouts.Comparers
{
    /// <summary>
    /// Orders callouts by schedule date, earliest first.
    /// </summary>
    public class CalloutComparer : IComparer<CalloutPOCO>
    {
        /// <summary>
        /// Private constructor; use Instance instead.
        /// </summary>
        CalloutComparer() { }

        /// <summary>
        /// Gets the singleton <see cref="CalloutComparer"/> instance.
        /// </summary>
        /// <value>The singleton instance.</value>
        public static IComparer<CalloutPOCO> Instance { get; } = new CalloutComparer();

        /// <summary>
        /// Compares two <see cref="CalloutPOCO"/> objects and determines if 
        /// one is older than the other or if they just share the same time.
        /// </summary>
        /// <returns>A numerical value that can be used to determine the ordering of objects.</returns>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public int Compare(CalloutPOCO x, CalloutPOCO y)
        {
            // A null x is treated as smaller even when y is null too, so two nulls never compare
            // as equal.
            if (x == null)
                return -1;
            
            if (y == null)
                return 1;
            
            // The comparison follows the type of ScheduleDate; if it is a nullable DateTime, null
            // sorts before any date.
            return x.ScheduleDate.CompareTo(y.ScheduleDate);
        }
    }
}
