/*
 * Request body for fetching users changed after a timestamp; it is sent as last_updated_after with
 * count, and count defaults to AppSettings.DefaultPageSize.
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Users.DTO
{
    public class GetUpdatedUsersData
    {
        public GetUpdatedUsersData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }

        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;
    }
}
