/*
 * Reply carrying only the server's updated value, read into Time.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class EditCalloutResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long Time;
    }
}
