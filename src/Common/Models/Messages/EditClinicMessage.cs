/*
 * MvvmCross messenger message that carries a clinic id string to its subscribers.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class EditClinicMessage : MvxMessage
    {
        public string ClinicId;

        public EditClinicMessage(object sender, string clinicId) : base(sender)
        {
            ClinicId = clinicId;
        }
    }
}
