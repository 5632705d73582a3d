/*
 * MvvmCross messenger message that passes one ServicePOCO from the sender to every subscriber of
 * this type.
 */
using welbeTra.Core.Units.Services.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
	public class PickUpServiceMessage : MvxMessage
	{
        public ServicePOCO Service;

        public PickUpServiceMessage(object sender, ServicePOCO service) : base(sender)
        {
            this.Service = service;
        }
	}
}
