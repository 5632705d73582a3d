using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Geocode
{
    /// <summary>
    /// One geocoding match; only its geometry is read.
    /// </summary>
    public class Results
    {
        [JsonProperty(PropertyName = "geometry")]
        public Geometry Geometry { get; set; }
    }
}
