/*
 * Bindable model of one day in a user's schedule, holding that day's SheduleUnit intervals.
 * EditSheduleCommand opens EditSheduleViewModel with this object and, when the result deserializes
 * into a DayWorkSheduleData, replaces the whole unit collection and the AddressId.
 * ClearSheduleCommand does no clearing itself: it publishes a ClearScheduleMessage so that a
 * subscriber can do it. The navigation service is resolved from the Mvx container when the object
 * is built, so the container must be set up before any instance is created.
 */
using System;
using System.Linq;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.WorkSheduler;

namespace welbeTra.Core.Common.Models.POCO
{
    public class ShedulePOCO : MvxNotifyPropertyChanged
    {
        private DateTime _date;
        private MvxObservableCollection<SheduleUnit> _sheduleUnits;
        private MvxAsyncCommand _editSheduleCommand;
        private MvxCommand _clearSheduleCommand;
        
        public string UserId { get; set; }
        public string AddressId { get; set; }

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        /// <summary>
        /// Two-digit day of month, so the 5th gives "05".
        /// </summary>
        public string DayString => Date.ToString("dd");

        public MvxObservableCollection<SheduleUnit> SheduleUnits
        {
            get => _sheduleUnits;
            set => SetProperty(ref _sheduleUnits, value);
        }

        /// <summary>
        /// Created on first access and reused. If there is no result, or it does not deserialize,
        /// nothing changes. Otherwise a new collection replaces SheduleUnits, with each
        /// WorkSchedule wrapped in a SheduleUnit carrying the returned UserId, so bindings see one
        /// property change instead of per-item events.
        /// </summary>
        public IMvxAsyncCommand EditSheduleCommand => _editSheduleCommand ?? (_editSheduleCommand =
                                                          new MvxAsyncCommand(
                                                              async () =>
                                                              {
                                                                  DayWorkSheduleData workSheduleData = null;
                                                                  var result = await NavigationService
                                                                      .Navigate<EditSheduleViewModel,
                                                                          ViewModelParameter,
                                                                          ViewModelResult>(
                                                                          new ViewModelParameter(this));

                                                                  workSheduleData = result?.Deserialize<DayWorkSheduleData>();

                                                                  if (workSheduleData != null)
                                                                  {
                                                                      SheduleUnits =
                                                                          new MvxObservableCollection<SheduleUnit>(workSheduleData
                                                                              .WorkSchedules.Select(x => new
                                                                                  SheduleUnit(x, workSheduleData.UserId)));
                                                                      AddressId = workSheduleData.AddressId;
                                                                  }
                                                              }));

        /// <summary>
        /// Field initializers run before the constructor body, so creating any ShedulePOCO needs
        /// IMvxNavigationService to be registered already.
        /// </summary>
        protected readonly IMvxNavigationService NavigationService = Mvx.Resolve<IMvxNavigationService>();

        public ShedulePOCO()
        {
        }

        /// <summary>
        /// Created once and reused. It resolves the messenger on each run and publishes this object
        /// as both sender and payload, leaving the actual clearing to subscribers.
        /// </summary>
        public IMvxCommand ClearSheduleCommand => _clearSheduleCommand ?? (_clearSheduleCommand =
                                                      new MvxCommand(() =>
                                                      {
                                                          Mvx.Resolve<IMvxMessenger>()
                                                              .Publish(new ClearScheduleMessage(this, this));
                                                      }));
    }
}
