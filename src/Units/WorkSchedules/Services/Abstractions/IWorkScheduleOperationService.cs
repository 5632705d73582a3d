/*
 * Declares schedule operations: UserScheduleVeiw lists for a city and day, a bool check of one
 * user's schedule at a date, a CompletedWorkSchedule for a department, city and date, and a month
 * save passing back the API result type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Units.WorkSchedules.Services.Abstractions
{
    public interface IWorkScheduleOperationService
    {
        Task<TryResult<List<UserScheduleVeiw>>> GetNurcesForSelectedDay(string cityId, DateTime selectedDay);
        Task<bool> CheckNurceWorkSchedule(string userId, DateTime currentDate);
        Task<TryResult<CompletedWorkSchedule>> GetUserSchedeules(string departmentId, string cityId, DateTime selectedDate);
        Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data);
    }
}
