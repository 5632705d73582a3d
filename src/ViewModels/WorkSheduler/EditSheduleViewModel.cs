/*
 * Edits one user's work schedule for a single day. Prepare unpacks the date, user, address id and
 * schedule units from the navigation parameter and sets the title. Initialize then loads that
 * user's addresses and preselects the one matching the passed id. Units are added by a command and
 * removed when a DeleteSheduleUnitMessage arrives. Saving checks the address and units, sends them
 * to the schedules API and closes with the sent data as the result, while discarding closes with a
 * null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Resources;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.WorkSheduler
{
    public class EditSheduleViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly IUserCacheService _userCacheService;
        private readonly IWorkSchedulesApiService _workSchedulesApiService;

        private DateTime _date;
        private string _userId;
        private string _addressId;

        private MvxObservableCollection<UserAddressPOCO> _userAddresses;
        private UserAddressPOCO _selectedAddress;

        private MvxObservableCollection<SheduleUnit> _sheduleUnits = new MvxObservableCollection<SheduleUnit>();

        private IMvxAsyncCommand _addSheduleUnitCommand;
        private IMvxAsyncCommand _saveChangesCommand;
        private IMvxAsyncCommand _discardChangesCommand;
#endregion

    public EditSheduleViewModel(IUserCacheService userCacheService, IWorkSchedulesApiService workSchedulesApiService)
        {
            _userCacheService = userCacheService;
            _workSchedulesApiService = workSchedulesApiService;

            // Removes a unit whenever another view publishes a delete message for it. The
            // subscription is kept in Subscriptions alongside the base class's others.
            Subscriptions.Add(Messenger.Subscribe<DeleteSheduleUnitMessage>(msg => { RemoveDepartmentServiceInfo(msg.SheduleUnit); }));
        }

        #region Public Methods

        public override async Task Initialize()
        {
            await ServerCommandWrapperService
                .InternetServerCommandWrapperParallel(async () => 
                {
                    
                    // Relies on _userId having been set in Prepare, which MvvmCross runs before
                    // Initialize.
                    var userAddresses = await _userCacheService.GetUserAddresses(_userId);

                    // If no addresses come back, UserAddresses and SelectedAddress stay null, so
                    // saving stops at the address alert.
                    if (userAddresses != null && userAddresses.Any())
                    {

                        UserAddresses = new MvxObservableCollection<UserAddressPOCO>(userAddresses.Select(x => new UserAddressPOCO(x)));

                        if (!string.IsNullOrEmpty(_addressId))
                        {
                            // FirstOrDefault leaves SelectedAddress null when no loaded address
                            // has this id, so the user must pick one manually.
                            SelectedAddress = UserAddresses.FirstOrDefault(x => x.Id == _addressId);
                        }
                    }
                });
        }

        public MvxObservableCollection<UserAddressPOCO> UserAddresses
        {
            get { return _userAddresses; }
            set { SetProperty(ref _userAddresses, value); }
        }

        public UserAddressPOCO SelectedAddress
        {
            get { return _selectedAddress; }
            set { SetProperty(ref _selectedAddress, value); }
        }

        public MvxObservableCollection<SheduleUnit> SheduleUnits
        {
            get { return _sheduleUnits; }
            set { SetProperty(ref _sheduleUnits, value); }
        }

        #endregion

        #region Protected Methods

        protected override void RefreshLocale()
        {
            // Formats the weekday name, day number and full month name, with no year, in the
            // translator's current culture.
            Title = GetText(_date.ToString("dddd, d MMMM", Translator.CultureInfo));

            base.RefreshLocale();
        }

        #endregion

        #region Private Methods

        private void RemoveDepartmentServiceInfo(SheduleUnit sheduleUnit)
        {
            SheduleUnits.Remove(sheduleUnit);
        }

        #endregion


        #region ViewModelResultMethods


        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);

            // The shown code reads every field of the deserialized object unguarded, so the
            // parameter must carry a ShedulePOCO.
            var shedulePOCO = parameter.Deserialize<ShedulePOCO>();

            //This values must be!
            _date = shedulePOCO.Date;
            _userId = shedulePOCO.UserId;
            _addressId = shedulePOCO.AddressId;
            // Copies the incoming units into a new observable collection, and SetProperty notifies
            // the view of the replacement.
            SheduleUnits = new MvxObservableCollection<SheduleUnit>(shedulePOCO.SheduleUnits);

            // Runs only after _date is assigned, because the title is built from it.
            RefreshLocale();

        }

        #endregion
        #region Commands

        /// <summary>
        /// Built lazily on first access and cached, so bindings always get the same command
        /// instance.
        /// </summary>
        public IMvxAsyncCommand AddSheduleUnitCommand => _addSheduleUnitCommand ?? (_addSheduleUnitCommand = new MvxAsyncCommand(async () =>
        {
            // The new unit covers the day's date with its time part dropped. For example, start
            // and end hours of 9 and 18 give 09:00 to 18:00 on _date.
            SheduleUnits.Add(new SheduleUnit
            {
                UserId = _userId,
                StartDateTime = _date.Date.AddHours(AppSettings.StartHours),
                EndDateTime = _date.Date.AddHours(AppSettings.EndHours)
            });
        }));

        public IMvxAsyncCommand SaveChangesCommand => _saveChangesCommand ?? (_saveChangesCommand = new MvxAsyncCommand(async () =>
        {
            // Checks run in order, and the first failure shows its alert and ends the save without
            // calling the server.
            if (SelectedAddress == null)
            {
                await AsyncAlertFromResources("ChooseAddressErrorText");
                return;
            }

            if (SheduleUnits == null || SheduleUnits.Count == 0)
            {
                await AsyncAlertFromResources("AddSchedulesAlert");
                return;
            }


            #region DateCheck

            // Missing dates must be rejected here, because a comparison with a null nullable is
            // false and would pass IsDateEqualsOrLess unnoticed.
            if (SheduleUnits.Any(x => !x.SelectedToDate.HasValue || !x.SelectedFromDate.HasValue))
            {
                await AsyncAlertFromResources("StartOrEndDateError");
                return;
            }

            if (IsDateEqualsOrLess(SheduleUnits))
            {
                await AsyncAlertFromResources("SelectedDateStartEqualsOrLessThenEndError");
                return;
            };

            if (IsDateIntersect(SheduleUnits))
            {
                await AsyncAlertFromResources("DateIntersectError");
                return;
            }

            #endregion
            // Builds and sends the request inside the busy wrapper, so the server call runs with
            // the busy state shown.
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var dayWorkSheduleData = new DayWorkSheduleData
                {
                    UserId = _userId,
                    AddressId = SelectedAddress.Id,
                    Date = _date,
                    WorkSchedules = SheduleUnits.Select(x=>x.ToWorkSchedule()).ToList()
                };

                var result = await _workSchedulesApiService.SaveWorkShedules(dayWorkSheduleData);

                // On failure the server's ErrorKey is shown as a resource alert and the screen
                // stays open.
                if (!result.OperationSucceeded)
                {
                    await AsyncAlertFromResources(result.ErrorKey);
                    return;
                }

                // Returns the same DTO that was sent, so the caller can update its view of the day
                // without refetching.
                await NavigationService.Close(this, new ViewModelResult(dayWorkSheduleData));
            });
        })
        );

        /// <summary>
        /// Returns true at the first unit whose start is not strictly before its end, so a unit
        /// from 10:00 to 10:00 fails. An empty sequence gives false.
        /// </summary>
        internal static bool IsDateEqualsOrLess(IEnumerable<SheduleUnit> sheduleUnits)
        {
            foreach (var it in sheduleUnits)
            {
                if (it.SelectedFromDate >= it.SelectedToDate)
                { return true; }
            }
            return false;
        }


        /// <summary>
        /// Compares each unit with all the others, using inclusive bounds. Ranges that only touch,
        /// such as 09:00–12:00 and 12:00–15:00, count as intersecting. A unit fully inside another
        /// is caught when the outer one is tested, because the inner start then lies within it.
        /// </summary>
        internal static bool IsDateIntersect(IEnumerable<SheduleUnit> sheduleUnits)
        { 
            foreach (SheduleUnit sheduleUnit in sheduleUnits)
            {
                    var collectionWithoutSelected = sheduleUnits.Where(x => x != sheduleUnit).ToList();
                    // With a single unit there is nothing to compare against, so no intersection
                    // is possible.
                    if (!collectionWithoutSelected.Any())
                        return false;

                    // starts inside tested range
                    if (collectionWithoutSelected.Any(x => x.SelectedFromDate >= sheduleUnit.SelectedFromDate && x.SelectedFromDate <= sheduleUnit.SelectedToDate))
                        return true;

                    // ends inside tested range
                    if (collectionWithoutSelected.Any(x => x.SelectedToDate >= sheduleUnit.SelectedFromDate && x.SelectedToDate <= sheduleUnit.SelectedToDate))
                        return true;
            }
            return false;
        }


        public IMvxAsyncCommand DiscardChangesCommand => _discardChangesCommand ?? (_discardChangesCommand = new MvxAsyncCommand(async () =>
        {
            // A null result tells the caller that nothing was saved.
            await NavigationService.Close(this, new ViewModelResult(null));
        }));

        #endregion
    }
}
