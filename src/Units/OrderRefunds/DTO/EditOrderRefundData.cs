/*
 * Request body that nests a single OrderRefund under the JSON key "order_refund".
 */
using welbeTra.Core.Units.OrderRefunds.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class EditOrderRefundData
    {
        [JsonProperty(PropertyName = "order_refund")]
        public OrderRefund OrderRefund;
    }
}
