/*
 * Reply to both user fetch calls; the JSON "users" array maps to User objects.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Users.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Users.DTO
{
    public class GetUsersResponse
    {
        [JsonProperty(PropertyName = "users")]
        public IEnumerable<User> Users;
    }
}
