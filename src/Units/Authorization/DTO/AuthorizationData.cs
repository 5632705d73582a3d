using Newtonsoft.Json;

namespace welbeTra.Core.Units.Authorization.DTO
{
    /// <summary>
    /// Authorization data.
    /// </summary>
    public class AuthorizationData
    {
        /// <summary>
        /// Data sent to server. Login name.
        /// </summary>
        [JsonProperty(PropertyName = "login")]
        public string Login;

        /// <summary>
        /// Password
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationData"/> class.
        /// </summary>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public AuthorizationData(string login, string password)
        {
            // Newtonsoft.Json serializes these fields under the lowercase names "login" and
            // "password". Values are stored as given, with no null or empty check.
            Login = login;
            Password = password;
        }
    }
}
