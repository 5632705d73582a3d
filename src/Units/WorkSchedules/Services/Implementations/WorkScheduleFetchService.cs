/*
 * Wraps the work schedules API, reducing its responses to a success flag plus schedules keyed by
 * string, and passing month saves straight through. The month query builds a one-month window from
 * any date, while the period query forwards the caller's bounds unchanged.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.WorkSchedules.Services.Implementations
{
	public class WorkScheduleFetchService : IWorkScheduleFetchService
	{
		readonly IWorkSchedulesApiService _workSchedulesApiService;

		public WorkScheduleFetchService(IWorkSchedulesApiService workSchedulesApiService)
		{
			_workSchedulesApiService = workSchedulesApiService;
		}

		public async Task<TryResult<Dictionary<string, List<DayWorkSchedule>>>> TryGetWorkShchedulesForMonth(List<string> userIds, DateTime selectedDate)
		{
			// Day and time of day are dropped, so a selected day 17 of month 3 gives a window
			// starting on day 1 of month 3 at midnight.
			DateTime startDate = new DateTime(selectedDate.Year, selectedDate.Month, 1);

			// The end is the first day of the following month, and AddMonths rolls month 12 into
			// month 1 of the next year.
			DateTime endDate = startDate.AddMonths(1);

			var response = await _workSchedulesApiService.GetWorkSchedules(userIds, startDate, endDate);

			// A failed call returns an unsuccessful TryResult without reading response.Result.
			if (!response.OperationSucceeded)
			{
				return TryResult.Unsucceed<Dictionary<string, List<DayWorkSchedule>>>();
			}

			return TryResult.Create(true, response.Result.WorkSchedules);
		}

		public async Task<TryResult<Dictionary<string, List<DayWorkSchedule>>>> TryGetWorkShchedulesForPeriod(List<string> userIds, DateTime from, DateTime to)
		{
			var response = await _workSchedulesApiService.GetWorkSchedules(userIds, from, to);

			if (!response.OperationSucceeded)
			{
				return TryResult.Unsucceed<Dictionary<string, List<DayWorkSchedule>>>();
			}

			return TryResult.Create(true, response.Result.WorkSchedules);
		}

		public Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data)
		{
			return _workSchedulesApiService.SaveMonthWorkSchedules(data);
		}
	}
}
