/*
 * Wraps a single Duty, serialized by Newtonsoft.Json under "duty".
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Duties.Models;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class EditDutyData
    {
        [JsonProperty(PropertyName = "duty")]
        public Duty Duty;
    }
}
