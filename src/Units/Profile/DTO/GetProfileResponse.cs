/*
 * Response wrapper whose single field is read from the JSON property "profile".
 */
using welbeTra.Core.Units.Profile.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Profile.DTO
{
    public class GetProfileResponse
    {
        [JsonProperty(PropertyName = "profile")]
        public Models.Profile Profile;
    }
}
