/*
 * Full service record from JSON: the ShortService fields plus its per-department price and
 * material settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Services.Models
{
    public class Service:ShortService
    {
        [JsonProperty(PropertyName = "department_service_info")]
        public IEnumerable<DepartmentServiceInfo> DepartmentServiceInfos;
    }
}
