/*
 * Request body that sends a sequence of order ids under the JSON key "order_ids", as
 * GetOrderRefundsByOrders posts it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class GetOrderRefundsData
    {
        [JsonProperty(PropertyName = "order_ids")]
        public IEnumerable<string> Ids;

        public GetOrderRefundsData(IEnumerable<string> ids)
        {
            Ids = ids;
        }
    }
}
