/*
 * Request body that asks for service categories past a given last-updated stamp, one page per
 * call. The page size defaults to the shared app setting.
 */
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Services.DTO
{
    public class GetUpdatedServiceCategoriesData
    {
        public GetUpdatedServiceCategoriesData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }
        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;
    }
}
