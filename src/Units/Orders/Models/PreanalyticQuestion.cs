/*
 * Holds one preanalytic question and its answer as JSON with snake_case keys; OrderQuestionsMapper
 * copies these fields to and from the stored entity.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
    public class PreanalyticQuestion
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("ext_id")]
        public int ExtId { get; set; }

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("answer")]
        public string Answer { get; set; }

        [JsonProperty("info_only")]
        public bool InfoOnly { get; set; }
    }
}
