/*
 * One day's schedule at one address: the Day date and its list of from–to intervals, read from
 * address_id, day and day_work_schedules.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.Models
{
    public class DayWorkSchedule
    {
        [JsonProperty(PropertyName = "address_id")]
        public string AddressId;

        [JsonProperty(PropertyName = "day")]
        public DateTime Day;

        [JsonProperty(PropertyName = "day_work_schedules")]
        public List<WorkSchedule> DayWorkSchedules;
    }
}
