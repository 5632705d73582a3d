/*
 * Envelope sent to the server: a message_id, a header of type, version and command, and a payload
 * of any type, all written under Json.NET property names.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public struct ServerRequest
    {
        [JsonProperty(PropertyName = "message_id")]
        public string Uuid { get; private set; }

        [JsonProperty(PropertyName = "header")]
        public ServerHeader Header { get; private set; }

        [JsonProperty(PropertyName = "data")]
        public  object Data { get; private set; }

        public ServerRequest(string type, string version, string command, object data, string uuid = null)
        {
            // Without a passed id a fresh GUID string is used, so every request carries an id that
            // a reply can echo back as message_id.
            Uuid = uuid ?? System.Guid.NewGuid().ToString();
            Header = new ServerHeader(type , version, command);
            Data = data;
        }

    }
}
