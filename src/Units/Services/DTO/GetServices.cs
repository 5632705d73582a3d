/*
 * Request and response shapes for fetching services by id. Ids go out under "ids", and
 * ShortService records come back under "services".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.DTO
{
    public class GetServicesData
    {
        public GetServicesData(List<string> ids)
        {
            Ids = ids;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }

    public class GetServicesResponse
    {
        [JsonProperty(PropertyName = "services")]
        public IEnumerable<ShortService> Services;
    }
}
