/*
 * Deserializes the JSON "clinics" array into a sequence of Clinic models.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Clinics.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Clinics.DTO
{
    public class GetClinicsResponse
    {
        [JsonProperty(PropertyName = "clinics")]
        public IEnumerable<Clinic> Clinics;
    }
}
