/*
 * Request body sent as a JSON "ids" array. The constructor keeps a reference to the caller's list
 * rather than a copy.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Doctors.DTO
{
	public class GetDoctorsData
    {
        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;

        public GetDoctorsData(List<string> ids)
        {
            this.Ids = ids;
        }
    }
}
