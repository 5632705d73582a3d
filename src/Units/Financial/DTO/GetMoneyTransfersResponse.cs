/*
 * Wraps the "money_transfers" JSON array in a public field of raw MoneyTransfer records.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using System.Collections.Generic;
    using Models;
    using Newtonsoft.Json;

    public class GetMoneyTransfersResponse
    {
        [JsonProperty(PropertyName = "money_transfers")]
        public List<MoneyTransfer> Money;
    }
}
