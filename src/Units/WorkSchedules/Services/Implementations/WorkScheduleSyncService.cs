/*
 * Refreshes stored work schedules for a window of ten days before and after today. For each id in
 * the profile's UserDepartmentIds, it loads mobile nurses from the user cache, fetches their
 * schedules for the window, and merges the results into one dictionary. That dictionary is handed
 * to the access service along with the window bounds. Success is reported as a bool, and
 * exceptions are caught rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;

namespace welbeTra.Core.Units.WorkSchedules.Services.Implementations
{
    public class WorkScheduleSyncService : IWorkScheduleSyncService 
    {
        private readonly IWorkScheduleFetchService _workScheduleFetchService;
        private readonly IWorkScheduleAccessService _workScheduleAccessService;
        private readonly IProfileService _profileService;
        private readonly IUserCacheService _userCacheService;

        public WorkScheduleSyncService(
			IWorkScheduleFetchService workScheduleFetchService,
            IWorkScheduleAccessService workScheduleAccessService,
            IProfileService profileService,
           
            IUserCacheService userCacheService)
        {
            _workScheduleFetchService = workScheduleFetchService;
            _workScheduleAccessService = workScheduleAccessService;
            _profileService = profileService;
            _userCacheService = userCacheService;
        }

		public async Task<bool> SyncWorkSchedules()
        {
            try
            {
                // DateTime.Today is local midnight, so if today is the 15th the window runs from
                // 00:00 on the 5th to 00:00 on the 25th.
                var eariler = DateTime.Today.AddDays(-10);
                var later = DateTime.Today.AddDays(10);

                var userIds = _profileService.UserDepartmentIds;

                // Merges results from all departments; a nurse returned by more than one department
                // is stored once.
                var wsDict = new Dictionary<string, List<DayWorkSchedule>>();
                
                foreach (var userId in userIds)
                {
                    var mobileNurses = await _userCacheService.GetMobileNurces(userId);

                    // An id with no mobile nurses is skipped without sending a fetch request.
                    if (mobileNurses.Count == 0) continue;
                    var result = await _workScheduleFetchService
                        .TryGetWorkShchedulesForPeriod(mobileNurses.Select(x => x.Id).ToList(), eariler, later);

                    // A single failed fetch ends the sync at once. SetWorkSchedules is then never
                    // called, so data already merged from earlier ids is dropped.
                    if (!result.OperationSucceeded) return false;

                    if (result.Result != null)
                    {
                        foreach (var keyPair in result.Result)
                        {
                            // Indexer assignment, not Add, so a key already stored from an earlier
                            // id is overwritten by the later one instead of throwing.
                            wsDict[keyPair.Key] = keyPair.Value;
                        }
                    }
                }  
                // Reached only after every id has been processed. If no id produced data, an empty
                // dictionary is still stored for the window.
                _workScheduleAccessService.SetWorkSchedules(eariler, later, wsDict);
                return true;
            }
            catch { return false; }
        }
    }
}
