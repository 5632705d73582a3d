/*
 * Carries one service line of an order as JSON, with Newtonsoft mapping each property to a
 * snake_case key such as order_id or discount_amount. Missing keys leave the .NET defaults: null
 * strings, 0 for numbers and false for flags.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Orders.Models
{
    public class OrderService
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }

        [JsonProperty(PropertyName = "service_id")]
        public string ServiceId { get; set; }

        [JsonProperty(PropertyName = "price")]
        public double Price { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }

        [JsonProperty(PropertyName = "discount_amount")]
        public double DiscountAmount { get; set; }

        [JsonProperty(PropertyName = "is_refunded")]
        public bool IsRefunded { get; set; }

        [JsonProperty(PropertyName = "order_refund_id")]
        public string OrderRefundId { get; set; }

        [JsonProperty(PropertyName = "is_discount_allowed")]
        public bool IsDiscountAllowed { get; set; }

        [JsonProperty(PropertyName = "working_days")]
        public int WorkingDays { get; set; }

        /// <summary>
        /// Questions is a yes or no flag here, not a list of questions.
        /// </summary>
        [JsonProperty(PropertyName = "questions")]
        public bool Questions { get; set; }
    }
}
