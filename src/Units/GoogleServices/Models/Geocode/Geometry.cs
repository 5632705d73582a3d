using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Geocode
{
    /// <summary>
    /// Geometry of a geocoding match; only the point in "location" is read.
    /// </summary>
    public class Geometry
    {
        [JsonProperty(PropertyName = "location")]
        public GeometryLocation Location { get; set; }
    }
}
