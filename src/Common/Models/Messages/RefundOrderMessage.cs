/*
 * MvvmCross messenger message that carries one OrderPOCO from the sender to the subscribers of
 * this type.
 */
using welbeTra.Core.Units.Orders.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RefundOrderMessage : MvxMessage
    {
        public OrderPOCO Order;

        public RefundOrderMessage(object sender, OrderPOCO order) : base(sender)
        {
            Order = order;
        }
    }
}
