/*
 * Response holding one long value read from the JSON key "time".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class EditDutyResponse
    {
        [JsonProperty(PropertyName = "time")]
        public long Time;
    }
}
