/*
 * Request body for the single-duty lookup, serializing the given id under "id".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class GetDutyData
    {
        public GetDutyData(string id)
        {
            Id = id;
        }

        [JsonProperty(PropertyName = "id")]
        public string Id;
    }
}
