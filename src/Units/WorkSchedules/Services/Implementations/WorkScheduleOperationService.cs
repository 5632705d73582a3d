/*
 * Keeps an in-memory cache of per-user daily work schedules for one loaded date range and answers
 * nurse and schedule queries from it, falling back to the fetch service when a date lies outside
 * that range. SetWorkSchedules fills the cache and records the range. SaveMonthWorkSchedules and
 * the hub's day-change event keep the cache current, and after updating it they signal
 * WorkScheduleChanged on the hub. GetNurcesForSelectedDay, CheckNurceWorkSchedule and
 * GetUserSchedeules read the cache only when From and To are both set and the date falls inside
 * them. GetUserSchedeules turns one day's shifts into a grid of 15-minute cells per nurse, each
 * row with a colour and address coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Enums;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.WorkSchedules.Services.Implementations
{
    /// <summary>
    /// Implements both service interfaces over the same fields, so calls through either interface
    /// on one instance share the same From, To and WorkSchedules state.
    /// </summary>
    internal class WorkScheduleOperationService : IWorkScheduleOperationService, IWorkScheduleAccessService
    {
        private readonly IUserCacheService _userCacheService;
        private readonly IWorkScheduleFetchService _workScheduleFetchService;
        private readonly INotificationHubService _notificationHubService;
        private readonly IDataContextService _dataContextService;
        /// <summary>
        /// From and To bound the cached range; both stay null until SetWorkSchedules runs, and each
        /// cache read checks both before using the cache.
        /// </summary>
        private DateTime? From { get; set; } = null;
        private DateTime? To { get; set; } = null;
        /// <summary>
        /// Keyed by user id; each list holds DayWorkSchedule entries that are located by comparing
        /// their Day with day precision.
        /// </summary>
        private Dictionary<string, List<DayWorkSchedule>> WorkSchedules { get; set; }
        /// <summary>
        /// Grid cell length in minutes: it steps GetItemsWithSchedulesForUser and is reported as
        /// the Interval of CompletedWorkSchedule.
        /// </summary>
        private int Interval { get { return 15; } }
        /// <summary>
        /// Written by GetUserSchedeules on every call, before any validation; nothing else in this
        /// class reads it.
        /// </summary>
        private DateTime CurrentSelectedDate { get; set; }
        /// <summary>
        /// Palette handed out by row position in the result grid; with 23 entries, the 24th nurse
        /// added (result.Count 23) wraps back to the first colour.
        /// </summary>
        private string[] Colors = new string[] {	"#00CCD4",
            "#CC3939",
            "#581414",
            "#A43DE8",
            "#4805A1",
            "#71BC00",
            "#00BCA9",
            "#FF4ACF",
            "#B85023",
            "#B1058E",
            "#FF4A6F",
            "#FF6600",
            "#33A2D4",
            "#DC0000",
            "#EBB400",
            "#44526E",
            "#EB9635",
            "#006E4D",
            "#7A90C9",
            "#EE009E",
            "#334AE8",
            "#2E337E",
            "#D64579"};


        public WorkScheduleOperationService(IUserCacheService userCacheService,
                                            IWorkScheduleFetchService workScheduleFetchService,
                                            INotificationHubService notificationHubService, 
                                            IDataContextService dataContextService)
        {
            _userCacheService = userCacheService;
            _workScheduleFetchService = workScheduleFetchService;
            _notificationHubService = notificationHubService;
            _dataContextService = dataContextService;
            // Subscribes so that pushed day changes update the cache; events that arrive before
            // SetWorkSchedules has set a range are dropped by the handler's range check.
            _notificationHubService.OnDayScheduleChanged += WorkDayScheduleChanged;
        }

        /// <summary>
        /// Applies one user's changed day to the cache. A null or empty shift list clears the day
        /// and removes its entry; a non-empty list either replaces the shifts of an existing entry
        /// or adds a new one. WorkScheduleChanged is then raised, even when the removal found no
        /// matching day. The cast requires the hub object to also implement
        /// IInternalNotificationHubService.
        /// </summary>
        async private void WorkDayScheduleChanged(object sender, DayWorkSheduleData workSheduleData)
        {
            // Only dates inside the loaded range, inclusive at both ends, touch the cache, so
            // later reads inside that range reflect the pushed change.
            if (From != null && To != null && workSheduleData.Date >= From && workSheduleData.Date <= To)
            {
                var isKeyContainsInDictionary = WorkSchedules.TryGetValue(workSheduleData.UserId, out var userSchedules);
                var isCurrentDayContainDayWorkSchedules = workSheduleData.WorkSchedules != null && workSheduleData.WorkSchedules.Count > 0;
                // Unknown user with no shifts: nothing is cached to remove and nothing needs
                // adding, so the handler returns without a notification.
                if (!isKeyContainsInDictionary && !isCurrentDayContainDayWorkSchedules)
                {
                    return;
                }
                if (isKeyContainsInDictionary && !isCurrentDayContainDayWorkSchedules)
                {
                    var toDeleteSchedule = userSchedules?.FirstOrDefault(x => x.Day.DayPrecisionEquals(workSheduleData.Date));
                    if (toDeleteSchedule != null)
                    {
                        userSchedules.Remove(toDeleteSchedule);
                    }
                }
                // Unknown user with shifts starts a new single-day list; the case of an unknown
                // user with no shifts already returned above.
                if (!isKeyContainsInDictionary)
                {
                    WorkSchedules.Add(workSheduleData.UserId, new List<DayWorkSchedule>(){
                        new DayWorkSchedule ()
                        {
                            AddressId = workSheduleData.AddressId,
                            Day = workSheduleData.Date,
                            DayWorkSchedules = workSheduleData.WorkSchedules,
                        }
                    });
                }
                // Known user with shifts: an existing entry for that day receives the new shift
                // list; otherwise a new entry for the day is appended.
                if (isKeyContainsInDictionary && isCurrentDayContainDayWorkSchedules)
                {
                    var toAddDayWorkSchedule = userSchedules.FirstOrDefault(x => x.Day.DayPrecisionEquals(workSheduleData.Date));
                    if (toAddDayWorkSchedule != null)
                    {
                        toAddDayWorkSchedule.DayWorkSchedules = workSheduleData.WorkSchedules;
                    }
                    else
                    {
                        userSchedules.Add(new DayWorkSchedule ()
                        {
                            AddressId = workSheduleData.AddressId,
                            Day = workSheduleData.Date,
                            DayWorkSchedules = workSheduleData.WorkSchedules,
                        });
                    }
                }
                ((IInternalNotificationHubService)_notificationHubService).WorkScheduleChanged();
            }
        }

        /// <summary>
        /// The first call adopts the given dictionary itself as the cache, and later calls merge
        /// into it, replacing a user's whole list when that user is present. From and To are
        /// overwritten each time, so cached days from an earlier range stay but are consulted only
        /// when they fall inside the newest range.
        /// </summary>
        public void SetWorkSchedules(DateTime from, DateTime to, Dictionary<string, List<DayWorkSchedule>> workSchedules)
        {
            From = from;
            To = to;
            if (WorkSchedules == null)
            {
                WorkSchedules = workSchedules;
            }
            else
            {
                foreach (var ws in workSchedules)
                {
                    if (WorkSchedules.ContainsKey(ws.Key))
                    {
                        WorkSchedules[ws.Key] = ws.Value;
                    }
                    else
                    {
                        WorkSchedules.Add(ws.Key, ws.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Persists the month through the fetch service and always returns that save response;
        /// refreshing the cache is only a side effect.
        /// </summary>
        async public Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data)
        {
            var saveWorkScheduleResp = await _workScheduleFetchService.SaveMonthWorkSchedules(data);
            if (!saveWorkScheduleResp.OperationSucceeded)
            {
                return saveWorkScheduleResp;
            }
            // With no loaded range there is no cache to refresh.
            if (From == null || To == null)
            {
                return saveWorkScheduleResp;
            }
            // на случай если сохранили пачку расписаний в другом диапазоне ранее загруженного
            var first = saveWorkScheduleResp.Result.WorkSchedules.FirstOrDefault();
            // Only the first user in the response is checked. If none of its saved days lies
            // strictly between From and To, the cache is left alone. Example: with range 1st–31st
            // and a saved day on the 15th, the cache is refreshed.
            if (first.Value.FirstOrDefault(x => From < x.Day && To > x.Day) == null)
            {
                return saveWorkScheduleResp;
            }
            // Re-reads that one user for the whole loaded range and merges the result, replacing
            // the user's cached list; a failed re-read leaves the cache unchanged.
            var currentWorkScheduleResp = await _workScheduleFetchService.TryGetWorkShchedulesForPeriod(new List<string>() { first.Key }, From.Value, To.Value);
            if (currentWorkScheduleResp.OperationSucceeded)
            {
                SetWorkSchedules(From.Value, To.Value, currentWorkScheduleResp.Result);
                ((IInternalNotificationHubService)_notificationHubService).WorkScheduleChanged();

            }
            return saveWorkScheduleResp;
        }

        /// <summary>
        /// Returns the city's mobile nurses who have a schedule entry on selectedDay; an empty city
        /// id, no nurses or no scheduled nurse all give an unsucceeded result.
        /// </summary>
        async public Task<TryResult<List<UserScheduleVeiw>>> GetNurcesForSelectedDay(string cityId, DateTime selectedDay)
        {
            if (string.IsNullOrEmpty(cityId))
            {
                return TryResult.Unsucceed<List<UserScheduleVeiw>>();
            }
            var nurses = await _userCacheService.GetMobileNurces(null, cityId);
            if (nurses.Count == 0)
            {
                return TryResult.Unsucceed<List<UserScheduleVeiw>>();
            }
            // Inclusive range check: a date equal to From or To is served from the cache.
            if (!(From != null && To != null && selectedDay >= From && selectedDay <= To))
            {
                var userForCityIds = nurses.Select(x => x.Id).ToList();
                // Fetches from midnight of selectedDay to midnight of the next day, so any user
                // key in the result counts as scheduled.
                var workScheduleResult = await _workScheduleFetchService.TryGetWorkShchedulesForPeriod(userForCityIds, new DateTime(selectedDay.Year, selectedDay.Month, selectedDay.Day), new DateTime(selectedDay.Year, selectedDay.Month, selectedDay.Day).AddDays(1));
                if (!workScheduleResult.OperationSucceeded)
                {
                    return TryResult.Unsucceed<List<UserScheduleVeiw>>();
                }
                if (workScheduleResult.Result == null)
                {
                    return TryResult.Unsucceed<List<UserScheduleVeiw>>();
                }
                var workScheduledUserIds = workScheduleResult.Result.Select(x => x.Key);
                var users = nurses.Where(x => workScheduledUserIds.Contains(x.Id)).ToList();
                if (!users.Any())
                {
                    return TryResult.Unsucceed<List<UserScheduleVeiw>>();
                }
                return TryResult.Create<List<UserScheduleVeiw>>(true, users.ToList());
            }
            else
            {
                var userForCityIds = nurses.Select(x => x.Id).ToList();
                // Cached path: a nurse qualifies when their list has an entry whose day matches
                // selectedDay, whether or not that entry's shift list is empty.
                var userSchedulesForPeriod = WorkSchedules.Where(x => userForCityIds.Contains(x.Key) && x.Value.FirstOrDefault(y => y.Day.DayPrecisionEquals(selectedDay)) != null).Select(x => x.Key).ToList();
                if (!userSchedulesForPeriod.Any())
                {
                    return TryResult.Unsucceed<List<UserScheduleVeiw>>();
                }
                return TryResult.Create<List<UserScheduleVeiw>>(true, nurses.Where(x => userSchedulesForPeriod.Contains(x.Id)).ToList());
            }
        }

        /// <summary>
        /// Returns true when any of the user's shifts covers currentDate, using half-open
        /// intervals: a shift 08:00–16:00 covers 08:00 and 15:59 but not 16:00.
        /// </summary>
        async public Task<bool> CheckNurceWorkSchedule(string userId, DateTime currentDate)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }
            if (!(From != null && To != null && currentDate >= From && currentDate <= To))
            {
                // The fetch window starts 12 hours before currentDate, so entries from the
                // preceding evening can also be returned and checked.
                var workScheduleResult = await _workScheduleFetchService.TryGetWorkShchedulesForPeriod(new List<string>() { userId }, currentDate.AddHours(-12), currentDate.AddDays(1));
                if (!workScheduleResult.OperationSucceeded)
                {
                    return false;
                }
                if (workScheduleResult.Result == null)
                {
                    return false;
                }
                if (!workScheduleResult.Result.ContainsKey(userId))
                {
                    return false;
                }
                var shcedules = workScheduleResult.Result.FirstOrDefault(x => x.Key == userId).Value;
                if (shcedules.FirstOrDefault(x => x.DayWorkSchedules.FirstOrDefault(y => y.From <= currentDate && y.To > currentDate) != null) == null)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // When the date is inside the range but no cache exists yet, or the user is absent
                // from it, the answer is false without any fetch.
                if (WorkSchedules == null)
                {
                    return false;
                }
                if (!WorkSchedules.ContainsKey(userId))
                {
                    return false;
                }
                var shcedules = WorkSchedules.FirstOrDefault(x => x.Key == userId).Value;
                // Searches every cached day of the user, not only the current one, so a shift
                // stored under an adjacent day that spans currentDate also counts.
                if (shcedules.FirstOrDefault(x => x.DayWorkSchedules.FirstOrDefault(y => y.From <= currentDate && y.To > currentDate) != null) == null)
                {
                    return false;
                }
                return true;
            }
        }


        /// <summary>
        /// Builds the scheduling grid for selectedDate. Each nurse in the department and city with
        /// an entry that day becomes a row with a colour, address coordinates and cells running
        /// from the day's earliest shift start to its latest shift end.
        /// </summary>
        async public Task<TryResult<CompletedWorkSchedule>> GetUserSchedeules(string departmentId, string cityId, DateTime selectedDate)
        {
            CurrentSelectedDate = selectedDate;
            if (string.IsNullOrEmpty(departmentId))
            {
                return TryResult.Unsucceed<CompletedWorkSchedule>();
            }
            var users = await _userCacheService.GetMobileNurces(departmentId, cityId);
            if (users == null || !users.Any())
            {
                return TryResult.Unsucceed<CompletedWorkSchedule>();
            }
            // Unlike the other readers this check is strict, so a selectedDate exactly equal to
            // From or To takes the fetch path.
            if (!(From != null && To != null && selectedDate > From && selectedDate < To))
            {
                var workScheduleResult = await _workScheduleFetchService.TryGetWorkShchedulesForPeriod(users.Select(x => x.Id).ToList(), new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day), new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day).AddDays(1));
                if (!workScheduleResult.OperationSucceeded)
                {
                    return TryResult.Unsucceed<CompletedWorkSchedule>();
                }
                var workScheduleUsers = workScheduleResult.Result?.Select(x => x.Key)?.ToList();
                if (workScheduleUsers == null || workScheduleUsers.Count == 0)
                {
                    return TryResult.Unsucceed<CompletedWorkSchedule>();
                }
                var result = new Dictionary<UserScheduleViewWithAddress, List<UserMainShedulerPOCO>>();
                // Both bounds come from the shifts of all fetched users, so every row shares one
                // time axis; with no shifts both are default(DateTime) and each row gets no cells.
                var minDate = GetMinDate(selectedDate, workScheduleResult.Result);
                var maxDate = GetMaxDate(selectedDate, workScheduleResult.Result);
                // Entries here are matched by day of month against selectedDate, and the addresses
                // for all of them are loaded in one repository query rather than per user.
                var currentDayAddressIds = workScheduleResult.Result.SelectMany(x => x.Value.Where(z => z.Day.Day == selectedDate.Day)).Select(x => x.AddressId);
                var currentDayAddresses = await _dataContextService.UserAddressesRepository.GetAll(x => currentDayAddressIds.Contains(x.Id));
                foreach (var shcedules in workScheduleResult.Result)
                {
                    var currentDayUser = users.FirstOrDefault(x => x.Id == shcedules.Key);
                    if(currentDayUser == null)
                    {
                        continue;
                    }
                    var workScheduleUserIfo = new UserScheduleViewWithAddress(currentDayUser);
                    var currentDaySchedule = shcedules.Value.FirstOrDefault(x => x.Day.Day == selectedDate.Day);
                    if (currentDaySchedule == null)
                    {
                        continue;
                    }
                    var currentDayAddress = currentDayAddresses.FirstOrDefault(x => x.Id == currentDaySchedule.AddressId);
                    if (currentDayAddress != null)
                    {
                        workScheduleUserIfo.AddressLat = currentDayAddress.Lat;
                        workScheduleUserIfo.AddressLon = currentDayAddress.Lon;
                    }
                    // Colour follows insertion order: result.Count indexes the palette and wraps
                    // modulo its length; users skipped above take no colour.
                    workScheduleUserIfo.UserColor = result.Count < Colors.Length ? Colors[result.Count] : Colors[result.Count % Colors.Length];
                    result.Add(workScheduleUserIfo, GetItemsWithSchedulesForUser(currentDaySchedule.DayWorkSchedules, minDate, maxDate));
                }
                if (result.Count == 0)
                {
                    return TryResult.Unsucceed<CompletedWorkSchedule>();
                }
                var completedResult = new CompletedWorkSchedule() { WorkSchedules = result, StartTime = minDate, EndTime = maxDate, Interval = Interval };
                return TryResult.Create<CompletedWorkSchedule>(true, completedResult);
            }
            else
            {
                // Grid bounds are taken only from cached users in the requested department and
                // city, while the loop below walks the whole cache and skips everyone else through
                // the users lookup.
                var userWorkSchedules = WorkSchedules?.Where(x => users.Select(y => y.Id).Contains(x.Key))?.ToDictionary(x => x.Key, x => x.Value);
                var workScheduleUsers = WorkSchedules?.Select(x => x.Key)?.ToList();
                if (workScheduleUsers == null || workScheduleUsers.Count == 0)
                {
                    return TryResult.Unsucceed<CompletedWorkSchedule>();
                }
                var result = new Dictionary<UserScheduleViewWithAddress, List<UserMainShedulerPOCO>>();
                var minDate = GetMinDate(selectedDate, userWorkSchedules);
                var maxDate = GetMaxDate(selectedDate, userWorkSchedules);
                // Address ids are gathered for every cached user scheduled on selectedDate, but
                // rows are built only for the department's nurses.
                var currentDayAddressIds = WorkSchedules.SelectMany(x => x.Value.Where(z => z.Day.DayPrecisionEquals(selectedDate))).Select(x => x.AddressId);
                var currentDayAddresses = await _dataContextService.UserAddressesRepository.GetAll(x => currentDayAddressIds.Contains(x.Id));
                foreach (var shcedules in WorkSchedules)
                {
                    var currentDayUser = users.FirstOrDefault(x => x.Id == shcedules.Key);
                    if (currentDayUser == null)
                    {
                        continue;
                    }
                    var workScheduleUserIfo = new UserScheduleViewWithAddress(currentDayUser);
                    var currentDaySchedule = shcedules.Value.FirstOrDefault(x => x.Day.DayPrecisionEquals(selectedDate));
                    if (currentDaySchedule == null)
                    {
                        continue;
                    }
                    var currentDayAddress = currentDayAddresses.FirstOrDefault(x => x.Id == currentDaySchedule.AddressId);
                    if(currentDayAddress != null)
                    {
                        workScheduleUserIfo.AddressLat = currentDayAddress.Lat;
                        workScheduleUserIfo.AddressLon = currentDayAddress.Lon;
                    }
                    workScheduleUserIfo.UserColor = result.Count < Colors.Length ? Colors[result.Count] : Colors[result.Count % Colors.Length];
                    result.Add(workScheduleUserIfo, GetItemsWithSchedulesForUser(currentDaySchedule.DayWorkSchedules, minDate, maxDate));
                }
                if (result.Count == 0)
                {
                    return TryResult.Unsucceed<CompletedWorkSchedule>();
                }
                var completedResult = new CompletedWorkSchedule() { WorkSchedules = result, StartTime = minDate, EndTime = maxDate, Interval = Interval };
                return TryResult.Create<CompletedWorkSchedule>(true, completedResult);
            }
        }

        /// <summary>
        /// Earliest shift start among all entries on selectedDate, or default(DateTime) when there
        /// is none; GetMaxDate does the same with the latest shift end.
        /// </summary>
        private DateTime GetMinDate(DateTime selectedDate, Dictionary<string, List<DayWorkSchedule>> workSchedules)
        {
            var workscheduls = workSchedules.SelectMany(x => x.Value).Where(x => x.Day.DayPrecisionEquals(selectedDate))
                                                    .SelectMany(x => x.DayWorkSchedules);
            if (!workscheduls.Any())
            { 
                return default(DateTime);
            }
            return workscheduls.Min(x => x.From);
        }
        private DateTime GetMaxDate(DateTime selectedDate, Dictionary<string, List<DayWorkSchedule>> workSchedules)
        {
            var workscheduls = workSchedules.SelectMany(x => x.Value).Where(x => x.Day.DayPrecisionEquals(selectedDate))
                                                    .SelectMany(x => x.DayWorkSchedules);
            if (!workscheduls.Any())
            {
                return default(DateTime);
            }
            return workscheduls.Max(x => x.To);
        }

        /// <summary>
        /// Produces one cell per Interval step from minDate up to, but not including, maxDate.
        /// Example: 08:00 to 10:00 gives 8 cells, 08:00 through 09:45. A cell whose time falls
        /// inside a shift (From inclusive, To exclusive) is marked Empty, and every other cell is
        /// marked Busy.
        /// </summary>
        private List<UserMainShedulerPOCO> GetItemsWithSchedulesForUser(List<WorkSchedule> schedules, DateTime minDate, DateTime maxDate)
        {
            var result = new List<UserMainShedulerPOCO>();
            for (DateTime date = minDate; date < maxDate; date = date.AddMinutes(Interval))
            {
                if (schedules.FirstOrDefault(x => x.From <= date && x.To > date) != null)
                {
                    result.Add(new UserMainShedulerPOCO()
                    {
                        ShceduleTime = date,
                        WorkSceduleCellState = WorkSceduleCellState.Empty 
                    });
                }
                else
                {
                    result.Add(new UserMainShedulerPOCO()
                    {
                        ShceduleTime = date,
                        WorkSceduleCellState = WorkSceduleCellState.Busy
                    });
                }
            }
            return result;
        }
    }
}
