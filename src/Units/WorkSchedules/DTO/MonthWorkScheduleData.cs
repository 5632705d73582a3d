/*
 * Request body for saving schedules over a month. Besides user, address and date, it sends a set
 * of day numbers and an Override flag, under the JSON name override, alongside the WorkSchedules
 * interval list.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Units.WorkSchedules.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.DTO
{
    public class MonthWorkScheduleData
    {
        [JsonProperty(PropertyName = "user_id")]
        public string UserId;

        [JsonProperty(PropertyName = "address_id")]
        public string AddressId;

        [JsonProperty(PropertyName = "date")]
        public DateTime Date;

        /// <summary>
        /// Declared as IEnumerable, so a lazy query assigned here is only enumerated when the
        /// object is serialized.
        /// </summary>
        [JsonProperty(PropertyName = "day_numbers")]
        public IEnumerable<int> DayNumbers;

        [JsonProperty(PropertyName = "override")]
        public bool Override;

        [JsonProperty(PropertyName = "work_schedules")]
        public List<WorkSchedule> WorkSchedules;
    }
}
