/*
 * Activation reply read by Newtonsoft.Json, carrying the token to store and the cabinet to assign.
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Permissions.Enums;

namespace welbeTra.Core.Units.Activation.DTO
{
    public class ActivationResponse
    {
        [JsonProperty(PropertyName = "token")]
        public string Token;

        [JsonProperty(PropertyName = "cabinet_id")]
        public Cabinet CabinetId;
    }
}
