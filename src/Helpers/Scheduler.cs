using System;

namespace welbeTra.Core.Helpers
{
    /// <summary>
    /// The calendar grid of the selected date's month: whole weeks, from the first StartOfWeek on or
    /// before the month's first day to the last day before the StartOfWeek after the month's end.
    /// </summary>
    public class Scheduler
    {
        public DateTime SelectedDate { get; set; } = DateTime.Today;

        public DayOfWeek StartOfWeek { private get; set; } = DayOfWeek.Monday;

        public DateTime FirstSchedulerDate
        {
            get
            {
                var first = new DateTime(SelectedDate.Year, SelectedDate.Month, 1);
                return first.AddDays(-(((int)first.DayOfWeek - (int)StartOfWeek + 7) % 7));
            }
        }

        public DateTime LastSchedulerDate
        {
            get
            {
                var last = new DateTime(SelectedDate.Year, SelectedDate.Month, 1).AddMonths(1).AddDays(-1);
                return last.AddDays(((int)StartOfWeek + 6 - (int)last.DayOfWeek) % 7);
            }
        }
    }
}
