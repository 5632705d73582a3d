/*
 * MvvmCross messenger message that carries a service id string from the sender to its subscribers.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RemoveServiceMessage : MvxMessage
    {
        public string ServiceId;

        public RemoveServiceMessage(object sender, string serviceId) : base(sender)
        {
            ServiceId = serviceId;
        }
    }
}
