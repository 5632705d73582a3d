/*
 * Wraps the "transfer_articles" JSON array as MoneyArticle items, each tagged with the transfer
 * type it belongs to.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using welbeTra.Core.Units.Financial.Models;

    public class GetMoneyTransferArticlesResponse
    {
        [JsonProperty(PropertyName = "transfer_articles")]
        public List<MoneyArticle> Articles;
    }
}
