/*
 * Extends the query response with the dates in days_callouts_exists, so one object holds both that
 * list and the inherited work_schedules dictionary.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.WorkSchedules.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.DTO
{
    public class MonthWorkScheduleResponse : GetWorkSchedulesResponse
    {
        [JsonProperty(PropertyName = "days_callouts_exists")]
        public List<DateTime> DaysCalloutExists;
    }
}
