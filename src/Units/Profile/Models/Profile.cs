/*
 * User profile data exchanged as JSON, with each public field bound to a snake_case key by its
 * JsonProperty attribute. ProfileService copies DepartmentIds into its stored department list
 * after a sync.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Profile.Models
{
    public class Profile
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        [JsonProperty(PropertyName = "name")]
        public string Name;

        [JsonProperty(PropertyName = "last_name")]
        public string LastName;

        [JsonProperty(PropertyName = "paternal_name")]
        public string PaternalName;

        [JsonProperty(PropertyName = "company_id")]
        public string CompanyId;

        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;
    }
}
