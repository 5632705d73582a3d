/*
 * MvvmCross messenger message with no payload; subscribers get only the sender.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RecalculateCalloutSumMessage : MvxMessage
    {
        public RecalculateCalloutSumMessage(object sender) : base(sender)
        {
        }
    }
}
