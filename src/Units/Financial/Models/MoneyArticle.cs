/*
 * One transfer article as received in JSON; MoneyTransferListPOCO matches its Type to narrow
 * article lists to the chosen transfer type.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using Enums;
    using Newtonsoft.Json;

    public class MoneyArticle
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "money_transfer_type")]
        public MoneyTransferTypeEnum Type { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
