/*
 * Holds a distance that Newtonsoft.Json reads from the JSON fields "text" and "value".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models.Directions
{

    public class Distance2
    {

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "value")]
        public int Value { get; set; }

    }

}
