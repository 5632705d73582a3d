/*
 * Fixed set of order-refund API commands, each a static instance pairing a numeric code with a
 * snake_case name string.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.OrderRefunds.API
{
    class OrderRefundsApiCommand: TypesafeEnum
    {
        public OrderRefundsApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Codes run 1 to 6 in declaration order, and each instance is created once when the class
        /// is initialized, so callers share these fields.
        /// </summary>
        public static readonly OrderRefundsApiCommand GetOrderRefunds = new OrderRefundsApiCommand(1, "get_order_refunds");
        public static readonly OrderRefundsApiCommand GetUpdatedOrderRefunds = new OrderRefundsApiCommand(2, "get_updated_order_refunds");
        public static readonly OrderRefundsApiCommand GetOrderRefundsByOrders = new OrderRefundsApiCommand(3, "get_order_refunds_by_orders");
        public static readonly OrderRefundsApiCommand AddOrderRefund = new OrderRefundsApiCommand(4, "add_order_refund");
        /// <summary>
        /// The name string is "update_order_refund", without the On prefix that the field name has.
        /// </summary>
        public static readonly OrderRefundsApiCommand OnUpdateOrderRefund = new OrderRefundsApiCommand(5, "update_order_refund");
        public static readonly OrderRefundsApiCommand AddCalloutOrderRefund = new OrderRefundsApiCommand(6, "add_callout_order_refund");
    }
}
