/*
 * Deserialization target for a JSON reply that carries a service id, a long update stamp and
 * department-level service info records, under snake_case keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.DTO
{
    public class AddEditServiceResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;

        [JsonProperty(PropertyName = "department_service_info")]
        public IEnumerable<DepartmentServiceInfo> DepartmentServiceInfos;
    }
}
