/*
 * Request body listing the city ids to fetch under the JSON key "ids".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Cities.DTO
{
    public class GetCitiesData
    {
        /// <summary>
        /// The list is stored by reference as given; a null list is kept as null.
        /// </summary>
        public GetCitiesData(List<string> cityIds)
        {
            Ids = cityIds;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }
}
