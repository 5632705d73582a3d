using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Regions.Models
{
    /// <summary>
    /// Region record as sent by the server; the JSON names here must match the wire fields.
    /// </summary>
    public class Region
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
        public double Lat { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public double Lon { get; set; }

        [JsonProperty(PropertyName = "zoom")]
        public int Zoom { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Server-side change stamp; the sync uses the largest of these as the next request's
        /// cursor.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }

        /// <summary>
        /// Ids of the region's cities. Not stored with the region: the cities carry RegionId.
        /// </summary>
        [JsonProperty(PropertyName = "city_ids")]
        public List<string> CityIds { get; set; }
    }
}
