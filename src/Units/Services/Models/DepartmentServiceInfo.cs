/*
 * JSON shape of a service's per-department settings, as read and written by Newtonsoft.Json:
 * price, working days, material ids, deletion flag and update stamp, keyed by department and
 * service ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Services.Models
{
    public class DepartmentServiceInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;
        [JsonProperty(PropertyName = "material_ids")]
        public IEnumerable<string> MaterialIds;
        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId;
        [JsonProperty(PropertyName = "service_id")]
        public string ServiceId;
        [JsonProperty(PropertyName = "price")]
        public double Price;
        [JsonProperty(PropertyName = "working_days")]
        public int WorkingDays;
        [JsonProperty(PropertyName = "deleted")]
        public bool IsDeleted;
        [JsonProperty(PropertyName = "updated")]
        public long Updated;
        /// <summary>
        /// Nullable, so a payload without discount_allowed leaves this null rather than false.
        /// </summary>
        [JsonProperty(PropertyName = "discount_allowed")]
        public bool? IsDiscountAllowedForDepartment;
    }
}
