/*
 * Holds one tube entry read from JSON with snake_case keys: its id, numeric external id, name,
 * color text and quantity.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
    public class PreanalyticTube
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("ext_id")]
        public int ExtId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }
    }
}
