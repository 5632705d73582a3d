/*
 * Bindable time interval for one work-schedule entry of a user. The WorkSchedule constructor
 * copies From and To into both the Initial and the Selected pairs; editors change only the
 * Selected pair. StartDateTime and EndDateTime are set to the From day at AppSettings.StartHours
 * and EndHours, and mark the bounds of that day. ToWorkSchedule converts the Selected pair back,
 * and DeleteItemCommand publishes a DeleteSheduleUnitMessage so that the owner can remove this
 * unit.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.WorkSchedules.Models;
using MvvmCross.Platform;

namespace welbeTra.Core.Common.Models
{
    public class SheduleUnit : MvxNotifyPropertyChanged
    {
        private string _userId;
        private DateTime _startDateTime;
        private DateTime _endDateTime;
        private DateTime? _selectedFromDate;
        private DateTime? _selectedToDate;
        private DateTime? _initialFromDate;
        private DateTime? _initialToDate;
        private MvxAsyncCommand _editSheduleCommand;

        public string UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }

        public DateTime StartDateTime
        {
            get => _startDateTime;
            set => SetProperty(ref _startDateTime, value);
        }

        public DateTime EndDateTime
        {
            get => _endDateTime;
            set => SetProperty(ref _endDateTime, value);
        }

        public DateTime? SelectedFromDate
        {
            get => _selectedFromDate;
            set => SetProperty(ref _selectedFromDate, value);
        }

        public DateTime? SelectedToDate
        {
            get => _selectedToDate;
            set => SetProperty(ref _selectedToDate, value);
        }

        public DateTime? InitialFromDate
        {
            get => _initialFromDate;
            set => SetProperty(ref _initialFromDate, value);
        }

        public DateTime? InitialToDate
        {
            get => _initialToDate;
            set => SetProperty(ref _initialToDate, value);
        }

        /// <summary>
        /// Backed by _editSheduleCommand, created once. The lambda has no await, so the publish
        /// runs synchronously; this unit is both sender and payload.
        /// </summary>
        public IMvxAsyncCommand DeleteItemCommand => _editSheduleCommand ?? (_editSheduleCommand =
                                                         new MvxAsyncCommand(
                                                             async () =>
                                                             {
                                                                 Mvx.Resolve<IMvxMessenger>()
                                                                     .Publish(
                                                                         new DeleteSheduleUnitMessage(this, this));
                                                             }));

        /// <summary>
        /// Times formatted as 24-hour HH:mm: 09:00 to 17:30 gives "09:00 - 17:30"; a null bound
        /// formats as empty, so a null start gives " - 17:30".
        /// </summary>
        public string IntervalString => $"{SelectedFromDate:HH:mm} - {SelectedToDate:HH:mm}";

        /// <summary>
        /// Leaves every date null and both DateTime bounds at DateTime.MinValue.
        /// </summary>
        public SheduleUnit()
        {
            
        }
        
        /// <summary>
        /// Initial values keep the loaded interval, so they can be compared with later edits to the
        /// Selected ones.
        /// </summary>
        public SheduleUnit(WorkSchedule workSchedule, string userId)
        {
            UserId = userId;
            InitialFromDate = workSchedule.From;
            InitialToDate = workSchedule.To;
            SelectedFromDate = workSchedule.From;
            SelectedToDate = workSchedule.To;
            
            // Uses only the date of From, so an interval crossing midnight still gets bounds on
            // its start day. If StartHours were 8 and From were 14:20 on some day, this gives
            // 08:00 of that day; an hour outside 0–23 makes the DateTime constructor throw.
            StartDateTime = new DateTime(SelectedFromDate.Value.Year, SelectedFromDate.Value.Month, SelectedFromDate.Value.Day, AppSettings.StartHours, 0, 0);
            EndDateTime = new DateTime(SelectedFromDate.Value.Year, SelectedFromDate.Value.Month, SelectedFromDate.Value.Day, AppSettings.EndHours, 0, 0);
        }

        /// <summary>
        /// A null Selected value falls back to DateTime.Today, meaning midnight of the current day,
        /// so the result always has both From and To set.
        /// </summary>
        public WorkSchedule ToWorkSchedule()
        {
            var result = new WorkSchedule
            {
                From = SelectedFromDate ?? DateTime.Today,
                To = SelectedToDate ?? DateTime.Today
            };

            return result;
        }
    }
}
