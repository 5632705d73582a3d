/*
 * Response body for schedule queries: a dictionary from string keys to lists of per-day schedules,
 * read from the work_schedules field.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.WorkSchedules.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.DTO
{
    public class GetWorkSchedulesResponse
    {
        [JsonProperty(PropertyName = "work_schedules")]
        public Dictionary<string, List<DayWorkSchedule>> WorkSchedules;
    }
}
