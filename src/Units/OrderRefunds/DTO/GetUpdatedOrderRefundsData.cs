/*
 * Request body for incremental refund sync, carrying the last-updated timestamp and a page size.
 */
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class GetUpdatedOrderRefundsData
    {
        [JsonProperty(PropertyName = "last_updated_after")]
        public long Timestamp;

        /// <summary>
        /// Defaults to AppSettings.DefaultPageSize; the sync service stops once a page holds fewer
        /// rows than this.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;

        public GetUpdatedOrderRefundsData(long timestamp)
        {
            Timestamp = timestamp;
        }
    }
}
