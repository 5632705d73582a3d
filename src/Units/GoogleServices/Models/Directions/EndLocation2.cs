/*
 * Holds an end point whose JSON "lat" and "lng" fields Newtonsoft.Json maps to Latitude and
 * Longitude.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Directions
{



    public class EndLocation2
    {

        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "lng")]
        public double Longitude { get; set; }
    }


}
