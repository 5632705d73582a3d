/*
 * Request body for one page of companies changed after a stamp. Count is the app's default page
 * size, the same value the sync uses to detect the last page.
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Companies.DTO
{
    public class GetUpdatedCompaniesData
    {
        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;

        public GetUpdatedCompaniesData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }
    }
}
