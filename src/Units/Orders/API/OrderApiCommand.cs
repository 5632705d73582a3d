/*
 * Defines a closed set of order commands as shared static instances of a type-safe enumeration,
 * each pairing a numeric value with a lowercase text name. Callers pick one of these instances
 * instead of passing raw numbers or strings.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Orders.API
{
    public class OrderApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Values run from 1 to 12 in declaration order with no gaps, so a new command should take
        /// the next unused value and a name not already listed.
        /// </summary>
        public static readonly OrderApiCommand GetOrders = new OrderApiCommand(1, "get_orders");
        public static readonly OrderApiCommand GetUpdatedOrders = new OrderApiCommand(2, "get_updated_orders");
        public static readonly OrderApiCommand GetOrder = new OrderApiCommand(3, "get_order");
        public static readonly OrderApiCommand SaveOrder = new OrderApiCommand(4, "save_order");
        public static readonly OrderApiCommand ProceedOrder = new OrderApiCommand(5, "proceed_order");
        public static readonly OrderApiCommand SearchOrders = new OrderApiCommand(6, "search_orders");
        public static readonly OrderApiCommand DeleteOrders = new OrderApiCommand(7, "delete_orders");
        public static readonly OrderApiCommand UpdateOrderBarcode = new OrderApiCommand(8, "update_order_barcode");
        public static readonly OrderApiCommand UpdateOrderDoctor = new OrderApiCommand(9, "update_order_doctor");
        /// <summary>
        /// The field is OnUpdateOrder but the name it carries is "update_order"; the instance holds
        /// the string, not the field name.
        /// </summary>
        public static readonly OrderApiCommand OnUpdateOrder = new OrderApiCommand(10, "update_order");
        public static readonly OrderApiCommand GetOrderResult = new OrderApiCommand(11, "get_order_result");
        public static readonly OrderApiCommand GetPreanalytics = new OrderApiCommand(12, "preanalytics");

        /// <summary>
        /// Only forwards the value and name to the base constructor and adds no state of its own.
        /// </summary>
        public OrderApiCommand(int value, string name) : base(value, name)
        {
        }
    }
}
