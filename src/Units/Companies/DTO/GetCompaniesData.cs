/*
 * Request body for fetching companies by id, serialized under the "ids" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Companies.DTO
{
    public class GetCompaniesData
    {
        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;

        public GetCompaniesData(List<string> ids)
        {
            Ids = ids;
        }
    }
}
