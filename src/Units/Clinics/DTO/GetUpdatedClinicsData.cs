/*
 * Request body holding a LastUpdated cutoff as "last_updated_after" and a page size as "count".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Clinics.DTO
{
    public class GetUpdatedClinicsData
    {
        public GetUpdatedClinicsData(long lastUpdatedAfter)
        {
            LastUpdatedAfter = lastUpdatedAfter;
        }

        [JsonProperty(PropertyName = "last_updated_after")]
        public long LastUpdatedAfter;

        /// <summary>
        /// This is the same DefaultPageSize that ClinicsSyncService compares page lengths against.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = Core.Settings.AppSettings.DefaultPageSize;
    }
}
