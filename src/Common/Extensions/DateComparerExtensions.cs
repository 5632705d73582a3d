/*
 * Compares dates by calendar day only, ignoring the time of day and DateTimeKind. Two nulls count
 * as equal; a null against a date counts as unequal.
 */
using System;

namespace welbeTra.Core.Common.Extensions
{
    public static class DateComparerExtensions
    {
        /// <summary>
        /// For example, 23:59 and 00:01 on the same day are equal, while 23:59 and 00:01 on the
        /// next day are not.
        /// </summary>
        public static bool DayPrecisionEquals(this DateTime? currentDate, DateTime? newDate)
        {
            if (currentDate == null && newDate == null)
                return true;

            if (currentDate == null)
                return false;

            if (newDate == null)
                return false;

            var c = (DateTime)currentDate;
            var n = (DateTime)newDate;
            return c.Year == n.Year && c.Month == n.Month && c.Day == n.Day;
        }

        /// <summary>
        /// Variant for a non-nullable receiver; a null newDate is always unequal.
        /// </summary>
        public static bool DayPrecisionEquals(this DateTime currentDate, DateTime? newDate)
        {
            if (newDate == null)
                return false;

            var n = (DateTime)newDate;
            return currentDate.Year == n.Year && currentDate.Month == n.Month && currentDate.Day == n.Day;
        }
    }
}
