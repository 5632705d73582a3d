/*
 * API model of a clinic read from JSON, with snake_case keys mapped to properties. It is marked as
 * an IOfflineObject, and ClinicMapper.ToEntity turns it into a ClinicEntity with the same fields.
 */
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Clinics.Models
{
    public class Clinic : IOfflineObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "city_id")]
        public string CityId { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        /// <summary>
        /// ClinicsSyncService takes the largest value in a page as the starting point for its next
        /// request.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }
    }
}
