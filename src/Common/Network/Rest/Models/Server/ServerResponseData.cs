/*
 * Server reply that also keeps its data field as a raw JObject, which is turned into a typed
 * result later.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public class ServerResponseData : ServerResponse
    {
        [JsonProperty(PropertyName = "data")]
        public JObject Data { get; set; }
    }
}
