/*
 * Response to add and edit city calls, read from JSON "id" and "last_updated".
 */
using Newtonsoft.Json;


namespace welbeTra.Core.Units.Cities.DTO
{
    public class AddEditCityResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "last_updated")]
        public long LastUpdated;
    }
}
