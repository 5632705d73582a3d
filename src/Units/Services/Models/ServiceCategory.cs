/*
 * JSON shape of a service category, with its name, numeric type, edit permission and last update
 * stamp.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Services.Models
{
    public class ServiceCategory
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;
        [JsonProperty(PropertyName = "name")]
        public string Name;
        [JsonProperty(PropertyName = "type")]
        public int Type;
        [JsonProperty(PropertyName = "can_edit")]
        public bool CanEdit;
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;
    }
}
