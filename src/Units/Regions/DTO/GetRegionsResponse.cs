using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Regions.Models;

namespace welbeTra.Core.Units.Regions.DTO
{
    /// <summary>
    /// Reply shared by the fetch-by-ids and fetch-updated-regions calls.
    /// </summary>
    public class GetRegionsResponse
    {
        [JsonProperty(PropertyName = "regions")]
        public IEnumerable<Region> Regions;
    }
}
