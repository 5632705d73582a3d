/*
 * Stored entity that is also read from JSON and holds login data for a department integration: id,
 * login, password, token and ext_id.
 */
using welbeTra.Core.Common.Database.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.Models
{
    public class IntegrationCredentials: Entity
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "login")]
        public string Login;

        [JsonProperty(PropertyName = "password")]
        public string Password;

        [JsonProperty(PropertyName = "token")]
        public string Token;
        
        [JsonProperty(PropertyName = "ext_id")]
        public string ExtId;
    }
}
