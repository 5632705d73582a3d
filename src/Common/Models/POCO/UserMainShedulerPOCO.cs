/*
 * Bindable state for one cell of a schedule view: a date and time, a cell state, a callout status,
 * and callout details such as client, address, id and duration, plus the ShowData and IsDragging
 * flags. Every property is backed by a private field and set through SetProperty.
 */
using System;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.WorkSchedules.Enums;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Common.Models.POCO
{
    /// <summary>
    /// Holds no logic; every setter uses MvvmCross SetProperty, which raises PropertyChanged only
    /// when the new value differs from the stored one, so repeating the same value does not refresh
    /// bindings.
    /// </summary>
    public class UserMainShedulerPOCO : MvxNotifyPropertyChanged
    {
        private DateTime _date;
        private DateTime _shceduleTime;
        private WorkSceduleCellState _workSceduleCellState;
        private CalloutStatusEnum _status;
        private string _clientName;
        private string _address;
        private string _calloutId;
        private int _calloutDuration;
        private bool _showData;
        private bool _isDragging;

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public DateTime ShceduleTime
        {
            get => _shceduleTime;
            set => SetProperty(ref _shceduleTime, value);
        }

        public WorkSceduleCellState WorkSceduleCellState
        {
            get => _workSceduleCellState;
            set => SetProperty(ref _workSceduleCellState, value);
        }

        public CalloutStatusEnum Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public string ClientName
        {
            get => _clientName;
            set => SetProperty(ref _clientName, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public string CalloutId
        {
            get => _calloutId;
            set => SetProperty(ref _calloutId, value);
        }

        /// <summary>
        /// Integer duration; the unit is set by whoever fills this model, not here.
        /// </summary>
        public int CalloutDuration
        {
            get => _calloutDuration;
            set => SetProperty(ref _calloutDuration, value);
        }

        public bool ShowData
        {
            get => _showData;
            set => SetProperty(ref _showData, value);
        }

        /// <summary>
        /// Toggled like any other property; this class keeps no link between IsDragging and the
        /// other fields.
        /// </summary>
        public bool IsDragging
        {
            get => _isDragging;
            set => SetProperty(ref _isDragging, value);
        }
    }
}
