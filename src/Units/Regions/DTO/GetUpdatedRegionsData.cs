using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Regions.DTO
{
    public class GetUpdatedRegionsData
    {
        public GetUpdatedRegionsData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }

        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        /// <summary>
        /// Sent as "count"; the sync treats a shorter reply as the last page, so both must use
        /// the same size.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;
    }
}
