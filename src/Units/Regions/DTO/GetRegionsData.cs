/*
 * Request body holding a list of region ids, serialized under the JSON name "ids".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Regions.DTO
{
    public class GetRegionsData
    {
        public GetRegionsData(List<string> ids)
        {
            Ids = ids;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }
}
