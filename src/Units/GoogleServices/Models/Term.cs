using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models
{
    /// <summary>
    /// One part of a suggested address, mapped from the JSON "value" field.
    /// </summary>
    public class Term
    {
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
