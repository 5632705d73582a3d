/*
 * Response body that reads a single OrderRefund from the JSON key "order_refund".
 */
using welbeTra.Core.Units.OrderRefunds.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class GetOrderRefundResponse
    {
        [JsonProperty(PropertyName = "order_refund")]
        public OrderRefund OrderRefund;
    }
}
