/*
 * Response carrying the one duty returned under the JSON key "duty".
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Duties.Models;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class GetDutyResponse
    {
        [JsonProperty(PropertyName = "duty")]
        public Duty Duty;
    }
}
