/*
 * Server reply envelope read by Json.NET. message_id goes into OriginUuid and ties the reply to a
 * request, while Uuid holds the reply's own id. The internal constructor sets each string to empty
 * and creates a ServerStatus, so these fields start non-null. Equality and hashing look at Uuid
 * only.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public class ServerResponse
    {
        [JsonProperty(PropertyName = "Uuid")]
        public string Uuid { get; set; }

        [JsonProperty(PropertyName = "message_id")]
        public string OriginUuid { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "command")]
        public string Command { get; set; }

        [JsonProperty(PropertyName = "status")]
        public ServerStatus Status { get; set; }

        internal ServerResponse()
        {
            Uuid = string.Empty;
            OriginUuid = string.Empty;
            Type = string.Empty;
            Version = string.Empty;
            Command = string.Empty;
            Status = new ServerStatus();
        }

        #region Overrides

        /// <summary>
        /// Two responses with the same Uuid are equal even if their status or command differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ServerResponse))
                return false;

            return this.Uuid == ((ServerResponse)obj).Uuid;
        }

        public override int GetHashCode()
        {
            return Uuid.GetHashCode();
        }

        #endregion
    }
}
