/*
 * MvvmCross messenger message that passes an OrderCompletionPOCO from the sender to every
 * subscriber of this message type.
 */
using welbeTra.Core.Units.Orders.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class DeleteOrderFromTabMessage : MvxMessage
    {
        public OrderCompletionPOCO Order;
        
        public DeleteOrderFromTabMessage(object sender, OrderCompletionPOCO order) : base(sender)
        {
            Order = order;
        }
    }
}
