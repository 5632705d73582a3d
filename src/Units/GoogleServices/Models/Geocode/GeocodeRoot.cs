using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Geocode
{
    /// <summary>
    /// Body of a Geocoding reply; only the "results" list is read.
    /// </summary>
    public class GeocodeRoot
    {
        [JsonProperty(PropertyName = "results")]
        public List<Results> Results { get; set; }
    }
}
