/*
 * Duty as exchanged with the server, using snake_case JSON names. It implements IOfflineObject and
 * is the body type SaveDuty sends through the offline-capable post.
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.OfflineData.Models;

namespace welbeTra.Core.Units.Duties.Models
{
    public class Duty : IOfflineObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId { get; set; }

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart { get; set; }

        /// <summary>
        /// Stays 0 until the duty is closed, and DutyCacheService treats 0 as open.
        /// </summary>
        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd { get; set; }
    }
}
