using Newtonsoft.Json;

namespace welbeTra.Core.Units.Authorization.DTO
{
    /// <summary>
    /// Authorization response.
    /// </summary>
    public class AuthorizationResponse
    {
        /// <summary>
        /// Using as accessToken.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string Token;

        /// <summary>
        /// User role.
        /// </summary>
        [JsonProperty(PropertyName = "role")]
        public Users.Enums.RoleEnum Role;
    }
}
