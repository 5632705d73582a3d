/*
 * Declares schedule fetches for a user id list, by a month given as one date or by a from-to
 * period, each yielding day schedule lists under string keys in a TryResult, plus a month save.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Units.WorkSchedules.Services.Abstractions
{
    public interface IWorkScheduleFetchService
    {
        Task<TryResult<Dictionary<string, List<DayWorkSchedule>>>> TryGetWorkShchedulesForMonth(List<string> userIds, DateTime selectedDate);
        Task<TryResult<Dictionary<string, List<DayWorkSchedule>>>> TryGetWorkShchedulesForPeriod(List<string> userIds, DateTime from, DateTime to);
        Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data);
    }
}
