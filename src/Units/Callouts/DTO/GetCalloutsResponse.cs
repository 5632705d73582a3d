/*
 * Reply listing callouts under the callouts key. CalloutMapper.ToEntities maps a null or empty
 * list to an empty one.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Callouts.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class GetCalloutsResponse
    {
        [JsonProperty(PropertyName = "callouts")]
        public IEnumerable<GetCallout> Callouts;
    }
}
