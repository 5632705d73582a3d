/*
 * MvvmCross messenger message that passes one OrderServicePOCO from the sender to every subscriber
 * of this message type.
 */
using welbeTra.Core.Units.Orders.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RemoveOrderServiceMessage : MvxMessage
    {
        public OrderServicePOCO OrderService;

        public RemoveOrderServiceMessage(object sender, OrderServicePOCO orderService) : base(sender)
        {
            OrderService = orderService;
        }
    }
}
