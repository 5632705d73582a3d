/*
 * Server reply to an add or edit: the user's id and an updated timestamp.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Users.DTO
{
    public class AddEditUserResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;
    }
}
