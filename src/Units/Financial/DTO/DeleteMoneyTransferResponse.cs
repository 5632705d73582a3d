/*
 * Deserialization target for the JSON reply to deleting a transfer, holding the "id" and long
 * "updated" value it reports.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using Newtonsoft.Json;

    public class DeleteMoneyTransferResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }
    }
}
