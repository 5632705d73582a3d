/*
 * Response body whose "order_refunds" array becomes the sequence the sync service stores page by
 * page.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.OrderRefunds.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class GetOrderRefundsResponse
    {
        [JsonProperty(PropertyName = "order_refunds")]
        public IEnumerable<OrderRefund> OrderRefunds;
    }
}
