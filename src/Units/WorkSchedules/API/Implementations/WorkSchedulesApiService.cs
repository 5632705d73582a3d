/*
 * Sends work-schedule requests to the private REST service. Each method builds or passes through a
 * DTO body, posts it with TryPostAsync along with the string "308" and a command name from
 * WorkScheduleApiCommand, and returns the TryApiResult task without awaiting it. The caller awaits
 * the task and checks the outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.WorkSchedules.API.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;

namespace welbeTra.Core.Units.WorkSchedules.API.Implementations
{
    public class WorkSchedulesApiService : IWorkSchedulesApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public WorkSchedulesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// No type arguments are written here, so TryPostAsync infers DayWorkSheduleData as the
        /// request type and ResponseStatus as the result type from this method's return type.
        /// </summary>
        public Task<TryApiResult<ResponseStatus>> SaveWorkShedules(DayWorkSheduleData dayWorkSheduleData)
        {
            return _privateRestApiService.TryPostAsync(dayWorkSheduleData,
                    308.ToString(),
                    WorkScheduleApiCommand.SaveWorkShedules.Name);
        }

        public Task<TryApiResult<GetWorkSchedulesResponse>> GetWorkSchedules(List<string> userIds, DateTime from, DateTime to)
        {
            // Type arguments are spelled out because the body is built inline from the three
            // arguments rather than passed in as a typed parameter.
            return _privateRestApiService
                .TryPostAsync<GetWorkSchedulesData, GetWorkSchedulesResponse>(new GetWorkSchedulesData(userIds, from, to),
                    308.ToString(),
                    WorkScheduleApiCommand.GetWorkSchedules.Name);
        }

        public Task<TryApiResult<MonthWorkScheduleResponse>> SaveMonthWorkSchedules(MonthWorkScheduleData data)
        {
            // The result is deserialized as MonthWorkScheduleResponse, which also carries the
            // inherited work_schedules dictionary.
            return _privateRestApiService
                .TryPostAsync<MonthWorkScheduleData, MonthWorkScheduleResponse>(data, 308.ToString(),
                    WorkScheduleApiCommand.SaveMonthWorkSchedules.Name);
        }
    }
}
