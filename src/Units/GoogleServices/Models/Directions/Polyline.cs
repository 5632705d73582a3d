/*
 * Holds a polyline; Newtonsoft.Json fills Point from the JSON "points" field.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Directions
{
    public  class Polyline
    {

        [JsonProperty(PropertyName = "points")]
        public string Point { get; set; }
    }
}
