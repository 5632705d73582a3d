/*
 * Declares work schedule API calls, each wrapped in TryApiResult: a fetch for a list of users
 * between two dates, a day save answered by a ResponseStatus, and a month save.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.WorkSchedules.DTO;

namespace welbeTra.Core.Units.WorkSchedules.API.Abstractions
{
    public interface IWorkSchedulesApiService
    {
        Task<TryApiResult<GetWorkSchedulesResponse>> GetWorkSchedules(List<string> userIds, DateTime from, DateTime to);
        Task<TryApiResult<ResponseStatus>> SaveWorkShedules(DayWorkSheduleData dayWorkSheduleData);
        Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data);
    }
}
