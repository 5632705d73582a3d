/*
 * Describes a cashbox as exchanged in JSON, mapping each property to a lowercase, snake_case key
 * such as owner_id, with Type carried as a CashboxTypeEnum value.
 */
using welbeTra.Core.Units.Financial.Enums;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Financial.Models
{
    public class Cashbox
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set;}
        [JsonProperty(PropertyName = "type")]
        public CashboxTypeEnum Type { get; set;}
        [JsonProperty(PropertyName = "owner_id")]
        public string OwnerId { get; set;}
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }            
    }
}
