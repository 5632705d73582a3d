/*
 * Response body that reads a single "time" value from JSON.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class EditCityResponse
    {
        [JsonProperty(PropertyName = "time")]
        public long Time;
    }
}
