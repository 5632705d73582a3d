/*
 * Holds a login and password pair and turns it into the AuthorizationData sent to the server.
 */
using welbeTra.Core.Units.Authorization.DTO;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Authorization.Models
{
    public class Credentials
    {
        public string Login;
        public string Password;

        public AuthorizationData ToLoginData()
        {
            return new AuthorizationData(Login, Password);
        }
    }
}
