/*
 * Deserialization target for the JSON reply to adding a transfer, carrying the record's "id" and
 * its long "updated" value.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using Newtonsoft.Json;

    public class AddMoneyTransferResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }
    }
}
