/*
 * Deserializes a daily earnings response whose reports array holds one DailyEarning per entry.
 */
using welbeTra.Core.Units.Reports.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetDailyEarningsResponse
    {
        [JsonProperty(PropertyName = "reports")]
        public List<DailyEarning> DailyEarnings;
    }
}
