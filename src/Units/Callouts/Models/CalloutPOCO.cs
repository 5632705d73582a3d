/*
 * Flattens a CalloutView database row into a bindable model for display. It derives a time-of-day
 * string, a prefixed address and a completed flag from the raw columns. The parameterless
 * constructor leaves every property at its default, so these derived values only appear when the
 * view-based constructor runs or ScheduleDate is assigned.
 */
using System;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Callouts.DbViews;
using welbeTra.Core.Units.Callouts.Enums;

namespace welbeTra.Core.Units.Callouts.Models
{
    public class CalloutPOCO : MvxNotifyPropertyChanged
    {
        public CalloutPOCO()
        {
        }

        public CalloutPOCO(CalloutView callout)
        {
            Id = callout.Id;

            SetAddress(callout.Address, callout.BuildingNumber);

            ClientName = callout.ClientName;
            // A null schedule becomes DateTime.MinValue, which the setter renders as "00:00".
            ScheduleDate = callout.ScheduleDate ?? default(DateTime);
            PatientsCount = callout.PatientsCount;

            ResponsibleUserId = callout.ResponsibleUserId;

            Lon = callout.Lon ?? 0;
            Lat = callout.Lat ?? 0;

            CalloutStatus = callout.CalloutStatus;

            CalloutExecutionTime = callout.CalloutExecutionTime;

            // Computed once here, so later changes to CalloutStatus do not update it.
            IsCompleted = CalloutStatus == CalloutStatusEnum.Finished;
        }

        public string Id { get; set; }
        public string Address { get; set; }
        public string ClientName { get; set; }

        private DateTime _scheduleDate;

        public DateTime ScheduleDate
        {
            get { return _scheduleDate; }
            set
            {
                _scheduleDate = value;
                // Keeps Date in step with every assignment; for example, 14:05 on any day gives
                // "14:05".
                Date = value.ToString("HH:mm");
            }
        }

        private void SetAddress(string address, string buildingNumber)
        {
            // With neither part present, Address keeps its default null.
            if (string.IsNullOrEmpty(address) && string.IsNullOrEmpty(buildingNumber))
                return;
            var buildingPrefix = string.IsNullOrEmpty(buildingNumber)
                ? string.Empty
                : string.Format("{0} {1}, ", Translator.GetText("BuildingNumberShortString"), buildingNumber);
            Address = buildingPrefix + address;
        }

        public int PatientsCount { get; set; }

        public string Date { get; set; }
        public string ResponsibleUserId { get; set; }
        public double Lon { get; set; }
        public double Lat { get; set; }
        public bool IsCompleted { get; set; }
        public CalloutStatusEnum CalloutStatus { get; set; }
        public int CalloutExecutionTime { get; set; }
    }
}
