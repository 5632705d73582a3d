/*
 * Request body for saving one day's schedule: user, address, date and a list of from–to intervals,
 * serialized by Newtonsoft.Json under the snake_case names in the attributes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.WorkSchedules.Models;

namespace welbeTra.Core.Units.WorkSchedules.DTO
{
    public class DayWorkSheduleData
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId;

        [JsonProperty(PropertyName = "address_id")]
        public string AddressId;

        [JsonProperty(PropertyName = "date")]
        public DateTime Date;

        [JsonProperty(PropertyName = "work_schedules")]
        public List<WorkSchedule> WorkSchedules;

    }
}
