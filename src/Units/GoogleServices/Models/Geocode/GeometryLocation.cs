using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Geocode
{
    /// <summary>
    /// A point in degrees, mapped from the JSON "lat" and "lng" fields.
    /// </summary>
    public class GeometryLocation
    {
        [JsonProperty(PropertyName = "lat")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "lng")]
        public double Longtitude { get; set; }
    }
}
