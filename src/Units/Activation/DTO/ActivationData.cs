/*
 * Request body for activation, serialized by Newtonsoft.Json under snake_case names.
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Activation.Enums;

namespace welbeTra.Core.Units.Activation.DTO
{
    public class ActivationData
    {
        [JsonProperty(PropertyName = "activation_code")]
        public string ActivationCode;

        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId;

        /// <summary>
        /// The constructor does not set this field, so each request reports Desktop unless the
        /// field is changed after construction.
        /// </summary>
        [JsonProperty(PropertyName = "device_type")]
        public DeviceType DeviceType = DeviceType.Desktop;

        public ActivationData(string activationCode, string deviceId)
        {
            ActivationCode = activationCode;
            DeviceId = deviceId;
        }
    }
}
