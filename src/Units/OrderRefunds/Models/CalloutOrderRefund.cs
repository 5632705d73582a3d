/*
 * Order refund shape used by the callout add call. It matches OrderRefund except that it carries
 * "cashbox_id" where OrderRefund has "payment_id". It is marked with IOfflineObject.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.Models
{
    public class CalloutOrderRefund : IOfflineObject
    {
        #region properties
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Refunded service lines as OrderService items; OrderRefundEntity has no column for them,
        /// so they are lost when mapped for storage.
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

        /// <summary>
        /// Replaces OrderRefund's payment_id; FromCalloutOrderRefundToEntity does not copy this
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "cashbox_id")]
        public string CashboxId { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public long Updated { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }
        #endregion
    }
}
