/*
 * Reply to FindPatientByPhone. The JSON field "patient" fills Patient, and it may be null.
 */
using welbeTra.Core.Units.Patients.Models;

using Newtonsoft.Json;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class FindPatientResponse
    {
        #region Properties

        [JsonProperty(PropertyName = "patient")]
        public Patient Patient;

        #endregion
    }
}
