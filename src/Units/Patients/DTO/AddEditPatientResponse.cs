/*
 * Reply to SavePatient. The JSON field "updated" fills LastUpdated.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class AddEditPatientResponse
    {
        #region Properties

        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;

        #endregion
    }
}
