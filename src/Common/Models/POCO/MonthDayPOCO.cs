using System;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Common.Models.POCO
{
    /// <summary>
    /// One day of the month in the month schedule editor; the checked days get the shifts.
    /// </summary>
    public class MonthDayPOCO : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        public MonthDayPOCO(DateTime date, bool hasShedule)
        {
            Date = date;
            HasShedule = hasShedule;
        }

        public DateTime Date { get; }

        /// <summary>
        /// Always two digits, as in the schedule grid.
        /// </summary>
        public string DayString => Date.ToString("dd");

        /// <summary>
        /// The day already has shifts; saving without override leaves them as they are.
        /// </summary>
        public bool HasShedule { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
