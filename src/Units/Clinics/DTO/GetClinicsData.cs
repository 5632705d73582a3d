/*
 * Request body that serializes a list of clinic ids under the JSON key "ids".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Clinics.DTO
{
    public class GetClinicsData
    {
        public GetClinicsData(List<string> ids)
        {
            Ids = ids;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }
}
