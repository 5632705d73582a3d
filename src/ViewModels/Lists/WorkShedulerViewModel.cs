/*
 * Drives a month-view work schedule screen for the mobile nurses of a selected callout department.
 * Selecting a department or stepping the month clears ItemsSource and reloads: nurses come from
 * the user cache, their month schedules come from the fetch service, and PrepareData turns both
 * into one row per nurse with one cell per day of the scheduler's date range. _currentItems keeps
 * that full list so Search can refilter ItemsSource without fetching again. Later changes arrive
 * through messages and the notification hub: a returned month edit rebuilds one row, a clear-day
 * message empties one cell, and a users-changed push reloads the department. InitializeData must
 * run before any load, because it sets the dates that the range is derived from.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.Helpers;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Units;
using welbeTra.Core.ViewModels.WorkSheduler;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Lists
{
    public class WorkShedulerViewModel : BaseViewModel
    {
        #region Fields

        private readonly IUserCacheService _userCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IWorkScheduleFetchService _workScheduleFetchService;
        private readonly INotificationHubService _notificationHubService;
        private readonly IPermissionService _permissionService;

        /// <summary>
        /// Holds the full, sorted result of the last PrepareData. Search filters from it, and
        /// ItemsSource shows a filtered copy that holds the same row objects, so edits made to a
        /// row through ItemsSource also appear here.
        /// </summary>
        private List<UserShedulePOCO> _currentItems;
        /// <summary>
        /// Holds the SelectedDate and week start set by InitializeData. Its FirstSchedulerDate and
        /// LastSchedulerDate bound every per-day loop in this class, so rows built by PrepareData,
        /// GetDefaultItem and OpenEditMonthSchedule all cover the same date range.
        /// </summary>
        private readonly Scheduler _scheduler = new Scheduler();
        private readonly IWorkSchedulesApiService _workSchedulesApiService;

        #region Locable

        /// <summary>
        /// With a count of one, only one InitWorkShchedulesForDepartment load runs at a time. A
        /// department change, a month step and a users-changed push that arrive together wait in
        /// turn instead of interleaving their writes to Users, _currentItems and ItemsSource.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        #endregion

        #endregion

        public WorkShedulerViewModel(
            IUserCacheService userCacheService,
            IDepartmentCacheService departmentCacheService,
            IWorkScheduleFetchService workScheduleFetchService,
            INotificationHubService notificationHubService,
            IPermissionService permissionService,
            IWorkSchedulesApiService workSchedulesApiService)
        {
            _userCacheService = userCacheService;
            _departmentCacheService = departmentCacheService;
            _workScheduleFetchService = workScheduleFetchService;
            _notificationHubService = notificationHubService;
            _permissionService = permissionService;
            _workSchedulesApiService = workSchedulesApiService;

            // The handler is attached to a service event as a method group, so OnDestroy detaches
            // it explicitly; the messenger subscriptions are kept in Subscriptions instead.
            _notificationHubService.OnUsersChanged += UsersChanged;
            Subscriptions.Add(Messenger.Subscribe<EditMonthWorkScheduleMessage>(msg => OpenEditMonthSchedule(msg.UserSchedule)));
            Subscriptions.Add(Messenger.Subscribe<ClearScheduleMessage>(msg => ClearWorkScheduleForDay(msg.Shedule)));
        }

        #region Methods

        /// <summary>
        /// Clears one day for one user by saving an empty WorkSchedules list for that UserId and
        /// Date. A day with no units shows an alert and makes no server call. The local
        /// SheduleUnits collection is cleared only after the save reports success; on failure the
        /// cell stays unchanged and the response's ErrorKey is shown. The method is async void
        /// because a messenger callback starts it.
        /// </summary>
        private async void ClearWorkScheduleForDay(ShedulePOCO item)
        {
            if (item?.SheduleUnits == null || item.SheduleUnits.Count == 0)
            {
                await AsyncAlertFromResources("SchedulesForCurrentDayEmpty");
                return;
            }

            await ServerCommandWrapperService.InternetServerCommandWrapperWithBusy(async () =>
            {
                var response = await _workSchedulesApiService.SaveWorkShedules(
                    new DayWorkSheduleData
                    {
                        UserId = item.UserId,
                        Date = item.Date,
                        WorkSchedules = new List<Core.Units.WorkSchedules.Models.WorkSchedule>()
                    });

                if (!response.OperationSucceeded)
                {
                    await AsyncAlertFromResources(response.ErrorKey);
                    return;
                }

                item.SheduleUnits?.Clear();
            });
        }

        private async void OpenEditMonthSchedule(UserShedulePOCO item)
        {
            // The edit proceeds only for a row that is still in ItemsSource. A row dropped by a
            // reload or hidden by a search makes the method return without opening the editor.
            var userSchedule = ItemsSource?.FirstOrDefault(x => x.Id == item.Id);
            if (userSchedule == null) return;

            // Passes a list copy of the row's current day cells and SelectedDate, so the editor
            // opens on the month shown here.
            var result = await NavigationService.Navigate<MonthsEditSheduleViewModel, ViewModelParameter, ViewModelResult>(
                new ViewModelParameter(new MonthEditScheduleParameter(item.Id, SelectedDate, userSchedule?.Shedules.ToList())));

            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                // The result is read as a map from user id to day records, and only its first
                // entry is applied. A null result, or a key that matches no row, leaves every row
                // as it was.
                var schedules = result?.Deserialize<Dictionary<string, List<Core.Units.WorkSchedules.Models.DayWorkSchedule>>>();
                if (schedules == null) return;

                var first = schedules.FirstOrDefault();
                var userSchedulePoco = ItemsSource.FirstOrDefault(x => x.Id == first.Key);

                if (userSchedulePoco == null) return;

                var newList = new List<ShedulePOCO>();
                for (var date = _scheduler.FirstSchedulerDate; date <= _scheduler.LastSchedulerDate; date = date.AddDays(1))
                {
                    // Matching on day, month and year ignores any time of day in Day, so a record
                    // stamped later in the day still lands in that day's cell. Days with no record
                    // get an empty unit collection and a null AddressId.
                    var daySchedule = first.Value.FirstOrDefault(x => x.Day.Day == date.Day && x.Day.Month == date.Month && x.Day.Year == date.Year);
                    var newShedule = new ShedulePOCO { UserId = userSchedulePoco.Id, AddressId = daySchedule?.AddressId, Date = date, SheduleUnits = new MvxObservableCollection<SheduleUnit>() };

                    if (daySchedule?.DayWorkSchedules != null)
                        newShedule.SheduleUnits = new MvxObservableCollection<SheduleUnit>(daySchedule.DayWorkSchedules.Select(x => new SheduleUnit(x, userSchedulePoco.Id)));

                    newList.Add(newShedule);
                }
                // Replaces the whole Shedules collection, so every day cell in the row is rebuilt,
                // including days the editor returned nothing for.
                userSchedulePoco.Shedules = new MvxObservableCollection<ShedulePOCO>(newList);
            });
        }

        /// <summary>
        /// Reloads the department only when the push includes at least one MobileNurse and the user
        /// cache returns a non-empty list for those nurse ids and the selected department's id. For
        /// example, a push of three users with no MobileNurse among them returns at the first
        /// check, without querying the cache.
        /// </summary>
        private async void UsersChanged(object sender, IEnumerable<UserView> users)
        {
            // Materializes the sequence once, reusing it when it is already an array, because it
            // is enumerated more than once below.
            var enumerable = users as UserView[] ?? users.ToArray();

            if (enumerable.All(x => x.Role != RoleEnum.MobileNurse) || SelectedDepartment == null)
                return;

            var items = await _userCacheService.GetUserDepartmentIds(enumerable.Where(x => x.Role == RoleEnum.MobileNurse)
                .Select(x => x.Id)
                .ToList(), SelectedDepartment.Id);

            if (items == null || items.Count <= 0) return;

            await InitWorkShchedulesForDepartment(SelectedDepartment.Id);
        }

        protected override void RefreshLocale()
        {
            Title = GetText("WorkShedulerTitle");

            base.RefreshLocale();
        }

        /// <summary>
        /// Sets the month to the current date before the wrapper runs, then reads the add-user
        /// permission and loads callout departments. No schedules load until a department is
        /// selected.
        /// </summary>
        public override async Task Initialize()
        {
            InitializeData(DateTime.Now);
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                CanAddUser = _permissionService.CanEditData(DataItem.Users);

                Departments = new MvxObservableCollection<DepartmentEntity>(await _departmentCacheService.GetDepartments(DepartmentTypeEnum.Callout));
            });
        }

        #region Bindings

        private MvxAsyncCommand _addNewUserCommand;

        public IMvxAsyncCommand AddNewUserCommand => _addNewUserCommand ?? (_addNewUserCommand =
            new MvxAsyncCommand(async () =>
            {
                await NavigationService.Navigate<UserViewModel, ViewModelParameter>(
                    new ViewModelParameter(new ViewModelOperationParameter { Operation = Operation.Create }));
            }));

        private bool _canAddUser;

        public bool CanAddUser
        {
            get { return _canAddUser; }
            set { SetProperty(ref _canAddUser, value); }
        }

        private DateTime _selectedDate;

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        private MvxObservableCollection<UserShedulePOCO> _itemsSource;

        public MvxObservableCollection<UserShedulePOCO> ItemsSource
        {
            get { return _itemsSource; }
            set { SetProperty(ref _itemsSource, value); }
        }

        private MvxObservableCollection<DepartmentEntity> _departments;

        public MvxObservableCollection<DepartmentEntity> Departments
        {
            get { return _departments; }
            set { SetProperty(ref _departments, value); }
        }

        private List<UserScheduleVeiw> _users;

        public List<UserScheduleVeiw> Users
        {
            get { return _users; }
            set { SetProperty(ref _users, value); }
        }

        private DepartmentEntity _selectedDepartment;

        public DepartmentEntity SelectedDepartment
        {
            get { return _selectedDepartment; }
            // Every assignment clears ItemsSource, even one with the same value. A non-null
            // department then starts a load that is not awaited, so the setter returns before any
            // data arrives.
            set
            {
                SetProperty(ref _selectedDepartment, value);
                ItemsSource = null;
                if (value == null)
                    return;

                InitWorkShchedulesForDepartment(SelectedDepartment?.Id);
            }
        }

        /// <summary>
        /// Loads the nurses of one department and their schedules for the month of SelectedDate,
        /// under _blocker. Callers change the month before calling. SearchText is cleared first
        /// because PrepareData puts the unfiltered list back into ItemsSource. A failed fetch shows
        /// an alert and leaves ItemsSource and _currentItems as they were.
        /// </summary>
        private async Task InitWorkShchedulesForDepartment(string departmentId)
        {
            SearchText = string.Empty;
            await _blocker.WaitAsync();
            await ServerCommandWrapperService.InternetServerCommandWrapperWithBusy(async () =>
            {
                Users = await _userCacheService.GetMobileNurces(departmentId);

                // With no nurses in the department, no schedule fetch is made, the list that Search
                // filters from is emptied and ItemsSource is left as it was.
                if (!Users.Any())
                {
                    _currentItems = null;
                    return;
                }

                var response =
                    await
                        _workScheduleFetchService.TryGetWorkShchedulesForMonth(
                            Users.Select(x => x.Id)
                                .ToList(), SelectedDate);

                if (!response.OperationSucceeded)
                {
                    await AsyncAlertFromResources("Error recieving data");
                    return;
                }

                PrepareData(Users, response.Result);
            });
            _blocker.Release();
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        private MvxAsyncCommand _searchCommand;

        /// <summary>
        /// Filters _currentItems with the current SearchText. ClearSearchCommand uses an empty
        /// query instead, which restores the full list but leaves SearchText as it is.
        /// </summary>
        public IMvxAsyncCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxAsyncCommand(async () =>
        {
            Search(SearchText);
        }));

        private MvxAsyncCommand _clearSearchCommand;

        public IMvxAsyncCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new MvxAsyncCommand(async () =>
        {
            Search(string.Empty);
        }));

        #endregion

        /// <summary>
        /// Sets the month shown and the scheduler's inputs, with weeks starting on Monday, which
        /// the scheduler's date range depends on. The "MMMM, yyyy" format gives the full month
        /// name, a comma and a four-digit year, using Translator.CultureInfo so month names follow
        /// the app's language.
        /// </summary>
        private void InitializeData(DateTime currentDateTime)
        {
            SelectedDate = currentDateTime;

            _scheduler.SelectedDate = SelectedDate;

            _scheduler.StartOfWeek = DayOfWeek.Monday;

            SelectedDateString = SelectedDate.ToString("MMMM, yyyy", Translator.CultureInfo);
        }

        /// <summary>
        /// Builds one row per user, sorted by last name, then name, then paternal name. A user gets
        /// GetDefaultItem's blank row when the schedules dictionary is null, has no entry for the
        /// user, or holds a null or empty list. Every user therefore shows the full range of cells.
        /// Other users get one cell per day, filled with units from the matching day record. The
        /// result becomes both _currentItems and ItemsSource.
        /// </summary>
        private void PrepareData(IEnumerable<UserScheduleVeiw> users,
            Dictionary<string, List<Core.Units.WorkSchedules.Models.DayWorkSchedule>> schedules)
        {
            if (users == null) return;
            var list = new List<UserShedulePOCO>();
            users = users.OrderBy(x => x.LastName).ThenBy(x => x.Name).ThenBy(x => x.PaternalName);
            foreach (var user in users)
            {
                if (schedules == null)
                {
                    var itemNull = GetDefaultItem(user);
                    list.Add(itemNull);
                    continue;
                }

                if (!schedules.ContainsKey(user.Id))
                {
                    var itemNotContainsKey = GetDefaultItem(user);
                    list.Add(itemNotContainsKey);
                    continue;
                }

                List<Core.Units.WorkSchedules.Models.DayWorkSchedule> monthSchedule;

                var monthSchedulePoco = new UserShedulePOCO
                {
                    Id = user.Id,
                    FirstName = user.Name,
                    LastName = user.LastName,
                    PaternalName = user.PaternalName,
                    Date = _scheduler.SelectedDate.Date,
                    Shedules = new MvxObservableCollection<ShedulePOCO>()
                };

                if (!schedules.TryGetValue(user.Id, out monthSchedule))
                {
                    var defaultItem = GetDefaultItem(user);
                    list.Add(defaultItem);
                    continue;
                }

                if (monthSchedule == null || monthSchedule.Count == 0)
                {
                    var monthScheduleNull = GetDefaultItem(user);
                    list.Add(monthScheduleNull);
                    continue;
                }

                // Both ends of the range are included. If FirstSchedulerDate to LastSchedulerDate
                // covers 35 days, the loop adds 35 ShedulePOCO entries, however many days the
                // month itself has.
                for (var date = _scheduler.FirstSchedulerDate; date <= _scheduler.LastSchedulerDate; date = date.AddDays(1))
                {
                    var daySchedule = monthSchedule.FirstOrDefault(x => x.Day.Day == date.Day && x.Day.Month == date.Month && x.Day.Year == date.Year);
                    var newShedule = new ShedulePOCO { UserId = user.Id, AddressId = daySchedule?.AddressId, Date = date, SheduleUnits = new MvxObservableCollection<SheduleUnit>() };

                    if (daySchedule?.DayWorkSchedules != null)
                        newShedule.SheduleUnits = new MvxObservableCollection<SheduleUnit>(daySchedule.DayWorkSchedules.Select(x => new SheduleUnit(x, user.Id)));

                    monthSchedulePoco.Shedules.Add(newShedule);
                }

                list.Add(monthSchedulePoco);
            }

            _currentItems = list;
            ItemsSource = new MvxObservableCollection<UserShedulePOCO>(list);
        }

        /// <summary>
        /// Builds a blank row with the user's names and one empty cell per day in the scheduler
        /// range. AddressId stays unset, matching cells that have no day record in PrepareData.
        /// </summary>
        private UserShedulePOCO GetDefaultItem(UserScheduleVeiw user)
        {
            var monthSchedule = new UserShedulePOCO
            {
                Id = user.Id,
                FirstName = user.Name,
                LastName = user.LastName,
                PaternalName = user.PaternalName,
                Date = _scheduler.SelectedDate.Date,
                Shedules = new MvxObservableCollection<ShedulePOCO>()
            };

            for (var date = _scheduler.FirstSchedulerDate; date <= _scheduler.LastSchedulerDate; date = date.AddDays(1))
            {
                var newShedule = new ShedulePOCO { UserId = user.Id, Date = date, SheduleUnits = new MvxObservableCollection<SheduleUnit>() };
                monthSchedule.Shedules.Add(newShedule);
            }
            return monthSchedule;
        }

        /// <summary>
        /// Filters case-insensitively on each row's Name by uppercasing both sides, and a blank or
        /// whitespace query restores the full list. When nothing is loaded, ItemsSource is left
        /// unchanged. Each result is a new collection over the same row objects.
        /// </summary>
        private async void Search(string query)
        {
            await ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                if (_currentItems == null || _currentItems.Count == 0)
                    return;

                if (string.IsNullOrWhiteSpace(query))
                {
                    ItemsSource = new MvxObservableCollection<UserShedulePOCO>(_currentItems);
                    return;
                }

                ItemsSource = new MvxObservableCollection<UserShedulePOCO>(_currentItems.Where(x => x.Name.ToUpper().Contains(query.ToUpper())));
            });

        }

        #region NextMonth

        private MvxAsyncCommand _prevMonthCommand;

        /// <summary>
        /// Moves SelectedDate back one month with AddMonths, which clamps the day to the target
        /// month's length, so the 31st going into a 30-day month becomes the 30th. ItemsSource is
        /// cleared before the reload, so the old month is not shown under the new heading.
        /// </summary>
        public IMvxAsyncCommand PrevMonthCommand => _prevMonthCommand ?? (_prevMonthCommand = new MvxAsyncCommand(async () =>
        {
            InitializeData(SelectedDate.AddMonths(-1));
            ItemsSource = null;

            if (SelectedDepartment != null)
                await InitWorkShchedulesForDepartment(SelectedDepartment.Id);
        }));

        private MvxAsyncCommand _nextMonthCommand;

        /// <summary>
        /// Works like PrevMonthCommand but moves forward one month, with the same clamping of the
        /// day and the same reload when a department is selected.
        /// </summary>
        public IMvxAsyncCommand NextMonthCommand => _nextMonthCommand ?? (_nextMonthCommand = new MvxAsyncCommand(async () =>
        {
            InitializeData(SelectedDate.AddMonths(1));
            ItemsSource = null;

            if (SelectedDepartment != null)
                await InitWorkShchedulesForDepartment(SelectedDepartment.Id);
        }));

        private string _selectedDateString;

        public string SelectedDateString
        {
            get { return _selectedDateString; }
            set { SetProperty(ref _selectedDateString, value); }
        }

        #endregion

        /// <summary>
        /// Detaches the hub event so the service stops calling UsersChanged on this view model
        /// after it is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            _notificationHubService.OnUsersChanged -= UsersChanged;
            base.OnDestroy();
        }

        #endregion
    }
}
