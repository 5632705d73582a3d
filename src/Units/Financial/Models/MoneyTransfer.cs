/*
 * Raw money transfer record mapped one-to-one from snake_case JSON keys. MoneyTransferView copies
 * its fields into a bindable object; the article and cashbox names are not part of the record and
 * are resolved separately by id.
 */
namespace welbeTra.Core.Units.Financial.Models
{
    using Enums;
    using Newtonsoft.Json;

    public class MoneyTransfer
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "creator_id")]
        public string CreatorId { get; set; }

        [JsonProperty(PropertyName = "date")]
        public long Date { get; set; }

        [JsonProperty(PropertyName = "money_transfer_type")]
        public MoneyTransferTypeEnum Type { get; set; }

        /// <summary>
        /// Holds an article id despite the JSON key "money_article"; MoneyTransferListPOCO looks it
        /// up against MoneyArticle.Id.
        /// </summary>
        [JsonProperty(PropertyName = "money_article")]
        public string ArticleId { get; set; }

        /// <summary>
        /// Both cashbox fields hold ids, which are matched against Cashbox.Id to get display names.
        /// </summary>
        [JsonProperty(PropertyName = "cashbox_sender")]
        public string CashboxSender { get; set; }

        [JsonProperty(PropertyName = "cashbox_receiver")]
        public string CashboxReceiver { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }

        [JsonProperty(PropertyName = "responsible_id")]
        public string ResponsibleId { get; set; }

        [JsonProperty(PropertyName = "creator_name")]
        public string CreatorName { get; set; }

        [JsonProperty(PropertyName = "responsible_name")]
        public string ResponsibleName { get; set; }
    }
}
