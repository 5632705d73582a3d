/*
 * MvvmCross messenger message with no payload; subscribers get only the sender.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RepeatCalloutOrderMessage : MvxMessage
    {
        public RepeatCalloutOrderMessage(object sender) : base(sender)
        {
        }
    }
}
