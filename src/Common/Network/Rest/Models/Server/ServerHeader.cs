/*
 * Header part of an outgoing server message, which Json.NET writes as type, version and command.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public class ServerHeader
    {
        [JsonProperty(PropertyName = "type")] public string Type { get; private set; }
        [JsonProperty(PropertyName = "version")] public string Version { get; private set; }
        [JsonProperty(PropertyName = "command")] public string Command { get; private set; }

        /// <summary>
        /// Values are fixed here; the private setters keep them read-only for every other class.
        /// </summary>
        public ServerHeader(string type, string version, string command)
        {
            Type = type;
            Version = version;
            Command = command;
        }
    }
}
