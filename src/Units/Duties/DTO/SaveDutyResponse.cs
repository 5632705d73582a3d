/*
 * Response to a save, holding the long read from JSON "updated".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class SaveDutyResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long Updated;
    }
}
