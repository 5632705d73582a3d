using Newtonsoft.Json;

namespace welbeTra.Core.Units.Cities.Models
{
    /// <summary>
    /// City record as sent by the server; the JSON names here must match the wire fields.
    /// </summary>
    public class City
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name_en")]
        public string NameEn { get; set; }

        [JsonProperty(PropertyName = "name_ru")]
        public string NameRu { get; set; }

        [JsonProperty(PropertyName = "name_ua")]
        public string NameUa { get; set; }

        [JsonProperty(PropertyName = "latitude")]
        public double Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public double Longitude { get; set; }

        [JsonProperty(PropertyName = "zoom")]
        public int Zoom { get; set; }

        /// <summary>
        /// Null for a city that belongs to no region.
        /// </summary>
        [JsonProperty(PropertyName = "region_id")]
        public string RegionId { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Server-side change stamp; the sync uses the largest of these as the next request's
        /// cursor.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }
    }
}
