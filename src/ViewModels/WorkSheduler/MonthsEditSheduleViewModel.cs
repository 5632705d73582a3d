using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Resources;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.WorkSheduler
{
    /// <summary>
    /// Sets one nurse's shifts on the checked days of a month at once. The shifts are a day
    /// template: the server puts their times on every checked day. Without override, days that
    /// already have shifts are left as they are.
    /// </summary>
    public class MonthsEditSheduleViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly IUserCacheService _userCacheService;
        private readonly IWorkScheduleOperationService _workScheduleOperationService;

        private DateTime _month;
        private string _userId;
        private string _addressId;
        private List<ShedulePOCO> _schedules = new List<ShedulePOCO>();

        private MvxObservableCollection<MonthDayPOCO> _days;
        private MvxObservableCollection<UserAddressPOCO> _userAddresses;
        private UserAddressPOCO _selectedAddress;
        private MvxObservableCollection<SheduleUnit> _sheduleUnits = new MvxObservableCollection<SheduleUnit>();
        private bool _override;

        private IMvxAsyncCommand _addSheduleUnitCommand;
        private IMvxAsyncCommand _saveChangesCommand;
        private IMvxAsyncCommand _discardChangesCommand;

        #endregion

        public MonthsEditSheduleViewModel(IUserCacheService userCacheService, IWorkScheduleOperationService workScheduleOperationService)
        {
            _userCacheService = userCacheService;
            _workScheduleOperationService = workScheduleOperationService;

            Subscriptions.Add(Messenger.Subscribe<DeleteSheduleUnitMessage>(msg => SheduleUnits.Remove(msg.SheduleUnit)));
        }

        #region Public Methods

        /// <summary>
        /// Loads the nurse's addresses and preselects the one the month's shifts already use.
        /// </summary>
        public override async Task Initialize()
        {
            await ServerCommandWrapperService
                .InternetServerCommandWrapperParallel(async () =>
                {
                    var userAddresses = await _userCacheService.GetUserAddresses(_userId);

                    if (userAddresses != null && userAddresses.Any())
                    {
                        UserAddresses = new MvxObservableCollection<UserAddressPOCO>(userAddresses.Select(x => new UserAddressPOCO(x)));
                        SelectedAddress = UserAddresses.FirstOrDefault(x => x.Id == _addressId);
                    }
                });
        }

        public MvxObservableCollection<MonthDayPOCO> Days
        {
            get { return _days; }
            set { SetProperty(ref _days, value); }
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

        /// <summary>
        /// Replace the shifts of checked days that already have some.
        /// </summary>
        public bool Override
        {
            get { return _override; }
            set { SetProperty(ref _override, value); }
        }

        #endregion

        #region Protected Methods

        protected override void RefreshLocale()
        {
            Title = _month.ToString("MMMM, yyyy", Translator.CultureInfo);

            base.RefreshLocale();
        }

        #endregion

        #region ViewModelResultMethods

        /// <summary>
        /// Lists the days of the parameter's month; the grid's days give the shifts already set
        /// and the address they use.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);

            var monthParameter = parameter.Deserialize<MonthEditScheduleParameter>();

            _userId = monthParameter.UserId;
            _month = new DateTime(monthParameter.Date.Year, monthParameter.Date.Month, 1);
            _schedules = monthParameter.Schedules ?? _schedules;

            var monthSchedules = _schedules.Where(x => x.Date.Year == _month.Year && x.Date.Month == _month.Month).ToList();
            _addressId = monthSchedules.FirstOrDefault(x => !string.IsNullOrEmpty(x.AddressId))?.AddressId;

            Days = new MvxObservableCollection<MonthDayPOCO>(Enumerable
                .Range(0, DateTime.DaysInMonth(_month.Year, _month.Month))
                .Select(x => _month.AddDays(x))
                .Select(x => new MonthDayPOCO(x, monthSchedules.Any(s => s.Date.Date == x && s.SheduleUnits?.Count > 0))));

            RefreshLocale();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Shifts are set on the month's first day; only their times matter to the server.
        /// </summary>
        public IMvxAsyncCommand AddSheduleUnitCommand => _addSheduleUnitCommand ?? (_addSheduleUnitCommand = new MvxAsyncCommand(async () =>
        {
            SheduleUnits.Add(new SheduleUnit
            {
                UserId = _userId,
                StartDateTime = _month.AddHours(AppSettings.StartHours),
                EndDateTime = _month.AddHours(AppSettings.EndHours)
            });
        }));

        /// <summary>
        /// Checks as the day editor does, then saves. The screen closes with the month's shifts
        /// keyed by user id; after a server error it stays open.
        /// </summary>
        public IMvxAsyncCommand SaveChangesCommand => _saveChangesCommand ?? (_saveChangesCommand = new MvxAsyncCommand(async () =>
        {
            var dayNumbers = Days.Where(x => x.IsSelected).Select(x => x.Date.Day).ToList();
            if (!dayNumbers.Any())
            {
                await AsyncAlertFromResources("ChooseDaysAlert");
                return;
            }

            if (SelectedAddress == null)
            {
                await AsyncAlertFromResources("ChooseAddressErrorText");
                return;
            }

            if (SheduleUnits.Count == 0)
            {
                await AsyncAlertFromResources("AddSchedulesAlert");
                return;
            }

            if (SheduleUnits.Any(x => !x.SelectedToDate.HasValue || !x.SelectedFromDate.HasValue))
            {
                await AsyncAlertFromResources("StartOrEndDateError");
                return;
            }

            if (EditSheduleViewModel.IsDateEqualsOrLess(SheduleUnits))
            {
                await AsyncAlertFromResources("SelectedDateStartEqualsOrLessThenEndError");
                return;
            }

            if (EditSheduleViewModel.IsDateIntersect(SheduleUnits))
            {
                await AsyncAlertFromResources("DateIntersectError");
                return;
            }

            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var result = await _workScheduleOperationService.SaveMonthWorkSchedules(new MonthWorkScheduleData
                {
                    UserId = _userId,
                    AddressId = SelectedAddress.Id,
                    Date = _month,
                    DayNumbers = dayNumbers,
                    Override = Override,
                    WorkSchedules = SheduleUnits.Select(x => x.ToWorkSchedule()).ToList()
                });

                if (!result.OperationSucceeded)
                {
                    await AsyncAlertFromResources(result.ErrorKey);
                    return;
                }

                // The callouts on these days were booked against the old shifts, so the user is
                // asked to look at them.
                var calloutDays = result.Result.DaysCalloutExists;
                if (calloutDays != null && calloutDays.Any())
                    await AsyncAlertFromResources(string.Format(GetText("MonthScheduleCalloutsExistString"),
                        string.Join(", ", calloutDays.Select(x => x.Day).Distinct().OrderBy(x => x))));

                await NavigationService.Close(this, new ViewModelResult(new Dictionary<string, List<DayWorkSchedule>>
                {
                    [_userId] = MergeWithGrid(result.Result.WorkSchedules)
                }));
            });
        }));

        /// <summary>
        /// The reply's days for the user, plus the grid's days it does not hold (the days of the
        /// next and previous months shown in the grid), so the caller's row keeps them.
        /// </summary>
        private List<DayWorkSchedule> MergeWithGrid(Dictionary<string, List<DayWorkSchedule>> workSchedules)
        {
            List<DayWorkSchedule> days = null;
            workSchedules?.TryGetValue(_userId, out days);
            days = days ?? new List<DayWorkSchedule>();

            days.AddRange(_schedules
                .Where(x => !days.Any(d => d.Day.Date == x.Date.Date))
                .Select(x => new DayWorkSchedule
                {
                    AddressId = x.AddressId,
                    Day = x.Date,
                    DayWorkSchedules = x.SheduleUnits?.Select(u => u.ToWorkSchedule()).ToList()
                }));
            return days;
        }

        public IMvxAsyncCommand DiscardChangesCommand => _discardChangesCommand ?? (_discardChangesCommand = new MvxAsyncCommand(async () =>
        {
            // A null result tells the caller that nothing changed.
            await NavigationService.Close(this, new ViewModelResult(null));
        }));

        #endregion
    }
}
