/*
 * Request body naming the users to fetch; the id list is stored as given and sent under "ids".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Users.DTO
{
    public class GetUsersData
    {
        public GetUsersData(List<string> ids)
        {
            Ids = ids;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }
}
