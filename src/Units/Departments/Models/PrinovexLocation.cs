/*
 * One Prinovex location as read from JSON, with a numeric location and names in three languages.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.Models
{
    public class PrinovexLocation
    {
        [JsonProperty(PropertyName = "location")]
        public int Location { get; set; }
        
        [JsonProperty(PropertyName = "name_ua")]
        public string NameUa { get; set; }
        
        [JsonProperty(PropertyName = "name_ru")]
        public string NameRu { get; set; }
        
        [JsonProperty(PropertyName = "name_en")]
        public string NameEn { get; set; }
    }
}
