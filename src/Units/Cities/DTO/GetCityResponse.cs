/*
 * Response body holding one City under the JSON key "city".
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class GetCityResponse
    {
        [JsonProperty(PropertyName = "city")]
        public City City;
    }
}
