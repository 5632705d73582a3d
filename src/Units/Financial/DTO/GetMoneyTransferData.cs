/*
 * Request body for listing money transfers, serialized with snake_case keys. It carries a long
 * start and end date and optional filters on type, articles and sender or receiver cashbox, plus
 * "count" and "page" values.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using Enums;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class GetMoneyTransferData
    {
        [JsonProperty(PropertyName = "date_start")]
        public long DateStart { get; set; }

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd { get; set; }

        /// <summary>
        /// Nullable so that "no type filter" can be expressed; with default Newtonsoft settings a
        /// null is written as JSON null rather than left out.
        /// </summary>
        [JsonProperty(PropertyName = "money_transfer_type")]
        public MoneyTransferTypeEnum? Type { get; set; }

        [JsonProperty(PropertyName = "money_article")]
        public List<string> ArticleIds { get; set; }

        [JsonProperty(PropertyName = "cashbox_sender")]
        public string CashboxSenderId { get; set; }

        [JsonProperty(PropertyName = "cashbox_receiver")]
        public string CashboxReceiverId { get; set; }

        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }

        [JsonProperty(PropertyName = "page")]
        public long Page { get; set; }
    }
}
