/*
 * Reply type shared by GetPatients and GetUpdatedPatients. The JSON array "patients" fills
 * Patients.
 */
using welbeTra.Core.Units.Patients.Models;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class GetPatientsResponse
    {
        #region Properties

        [JsonProperty(PropertyName = "patients")]
        public IEnumerable<Patient> Patients;

        #endregion
    }
}
