/*
 * Request body for GetUpdatedPatients. It asks for patients changed after a timestamp, sent as
 * "last_updated_after", along with a page size sent as "count".
 */
using welbeTra.Core.Settings;

using Newtonsoft.Json;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class GetUpdatedPatientsData
    {
        #region Constructors

        public GetUpdatedPatientsData(long timestamp)
        {
            Timestamp = timestamp;
        }

        #endregion

        #region Properties

        [JsonProperty(PropertyName = "last_updated_after")]
        public long Timestamp;

        /// <summary>
        /// Starts at AppSettings.DefaultPageSize. No constructor parameter sets it, but the field
        /// stays public and writable.
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int PageSize = AppSettings.DefaultPageSize;

        #endregion
    }
}
