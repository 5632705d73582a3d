/*
 * Request body asking for cities updated after a given timestamp, limited to one page.
 */
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class GetUpdatedCitiesData
    {
        public GetUpdatedCitiesData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }

        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        /// <summary>
        /// Every instance starts with AppSettings.DefaultPageSize as its "count" unless the field
        /// is reassigned.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;
    }
}
