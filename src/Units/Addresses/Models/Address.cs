/*
 * Plain address record for JSON. Newtonsoft.Json reads and writes each public field under the
 * snake_case key in its JsonProperty attribute; for example, BuildingName maps to building_name.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Addresses.Models
{
    public class Address
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("latitude")]
        public double Latitude;

        [JsonProperty("longitude")]
        public double Longitude;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("building_name")]
        public string BuildingName;

        [JsonProperty("building_number")]
        public string BuildingNumber;

        [JsonProperty("comment")]
        public string Comment;
    }
}
