/*
 * Reply to adding a callout, giving its new id and the server's updated value.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
    public class AddCalloutResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "updated")]
        public long Time;
    }
}
