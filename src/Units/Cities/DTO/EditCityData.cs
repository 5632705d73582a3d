/*
 * Request body that holds one City under the JSON key "city".
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class EditCityData
    {
        [JsonProperty(PropertyName = "city")]
        public City City;
    }
}
