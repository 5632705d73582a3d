/*
 * MvvmCross messenger message carrying an order id string; the id can only be set in the
 * constructor.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RefundCalloutOrderMessage : MvxMessage
    {
        public string OrderId { get; }

        public RefundCalloutOrderMessage(object sender, string orderId) : base(sender)
        {
            OrderId = orderId;
        }
    }
}
