/*
 * Order refund as exchanged with the server, with snake_case JSON names, and marked with
 * IOfflineObject. It is posted by AddOrderRefund and returned in sync pages. Its scalar fields map
 * one-to-one onto OrderRefundEntity.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.Models
{
    public class OrderRefund : IOfflineObject
    {
        #region properties
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Refunded service lines as OrderService items; ToEntity drops them because the entity has
        /// no column for them.
        /// </summary>
        [JsonProperty(PropertyName = "order_refund_services")]
        public List<OrderService> OrderRefundServices { get; set; }

        [JsonProperty(PropertyName = "order_id")]
        public string OrderId { get; set; }

        [JsonProperty(PropertyName = "creation_date")]
        public long CreationDate { get; set; }

        [JsonProperty(PropertyName = "creator_id")]
        public string CreatorId { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }

        [JsonProperty(PropertyName = "payment_id")]
        public string PaymentId { get; set; }

        /// <summary>
        /// Sync takes the largest Updated in a page as the timestamp for its next request.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }
        #endregion
    }
}
