/*
 * JSON body that pairs a Patient under "patient" with a sequence of Relationship objects under
 * "relationships". Both are public fields and may be null.
 */
using welbeTra.Core.Units.Patients.Models;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class EditPatientData
    {
        #region Properties

        [JsonProperty(PropertyName = "patient")]
        public Patient Patient;

        [JsonProperty(PropertyName = "relationships")]
        public IEnumerable<Relationship> Relationships;

        #endregion
    }
}
