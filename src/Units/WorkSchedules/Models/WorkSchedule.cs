/*
 * A single time interval with From and To timestamps, serialized as from and to.
 */
using System;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.WorkSchedules.Models
{
    public class WorkSchedule
    {
        [JsonProperty(PropertyName = "from")]
        public DateTime From;

        [JsonProperty(PropertyName = "to")]
        public DateTime To;
    }
}
