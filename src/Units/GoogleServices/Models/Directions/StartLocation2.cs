/*
 * Holds a start point; Newtonsoft.Json maps the JSON "lat" and "lng" fields onto Latitude and
 * Longitude as doubles.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Directions
{


    public class StartLocation2
    {

        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "lng")]
        public double Longitude { get; set; }
    }
     
}
