/*
 * MvvmCross messenger message that passes one UserAddressPOCO from the sender to every subscriber
 * of this message type.
 */
using welbeTra.Core.Units.Users.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RemoveUserAddressMessage : MvxMessage
    {
        public UserAddressPOCO UserAddress;

        public RemoveUserAddressMessage(object sender, UserAddressPOCO userAddress) : base(sender)
        {
            UserAddress = userAddress;
        }
    }
}
