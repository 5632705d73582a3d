/*
 * Deserialization target for a reply that lists DepartmentServiceInfo records under
 * "department_service_info".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.DTO
{
    public class GetUpdatedDepartmentServiceInfoResponse
    {
        [JsonProperty(PropertyName = "department_service_info")]
        public IEnumerable<DepartmentServiceInfo> DepartmentServiceInfos;
    }
}
