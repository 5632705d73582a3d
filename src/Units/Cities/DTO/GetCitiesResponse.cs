/*
 * Response body holding the returned cities under "cities"; the field stays null if that key is
 * absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class GetCitiesResponse
    {
        [JsonProperty(PropertyName = "cities")]
        public IEnumerable<City> Cities;
    }
}
