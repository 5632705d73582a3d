/*
 * Bindable model of one user's schedule for a period: the person's name parts, a Date, and a
 * collection of ShedulePOCO days. Its one command does no editing itself; it publishes an
 * EditMonthWorkScheduleMessage carrying this object so that a subscriber can open the month
 * editor.
 */
using System;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.ViewModels.WorkSheduler;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;

namespace welbeTra.Core.Common.Models.POCO
{
    public class UserShedulePOCO : MvxNotifyPropertyChanged
    {
        private string _id;
        private string _firstName;
        private string _lastName;
        private string _paternalName;
        private MvxObservableCollection<ShedulePOCO> _shedules;
        private DateTime _date;
        private MvxCommand _editMonthScheduleCommand;

        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);

        }

        public string PaternalName
        {
            get => _paternalName;
            set => SetProperty(ref _paternalName, value);
        }

        /// <summary>
        /// Built on every read as last, first and paternal name joined by single spaces; a null
        /// part becomes empty, so LastName "L", FirstName "F" and a null PaternalName give "L F "
        /// with a trailing space. Setting a name part raises a change only for that part; this
        /// class raises none for Name.
        /// </summary>
        public string Name => $"{LastName} {FirstName} {PaternalName}";

        public MvxObservableCollection<ShedulePOCO> Shedules
        {
            get => _shedules;
            set => SetProperty(ref _shedules, value);
        }

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        /// <summary>
        /// Created once on first access. It passes this object as both data and sender; the message
        /// constructor takes data first.
        /// </summary>
        public IMvxCommand EditMonthScheduleCommand => _editMonthScheduleCommand ?? (_editMonthScheduleCommand =
                                                           new MvxCommand(() =>
                                                           {
                                                               Mvx.Resolve<IMvxMessenger>()
                                                                   .Publish(new EditMonthWorkScheduleMessage(
                                                                       this, this));
                                                           }));
    }
}
