using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models
{
    /// <summary>
    /// One autocomplete suggestion: the whole address text, its place id for geocoding, and the
    /// address split into terms, the first being the most specific part.
    /// </summary>
    public class Predictions
    {
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "place_id")]
        public string PlaceId { get; set; }

        [JsonProperty(PropertyName = "terms")]
        public IEnumerable<Term> Terms { get; set; }
    }
}
