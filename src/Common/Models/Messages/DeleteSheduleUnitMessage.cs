/*
 * MvvmCross messenger message carrying a SheduleUnit; SheduleUnit.DeleteItemCommand publishes it
 * with itself as both sender and payload.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class DeleteSheduleUnitMessage : MvxMessage
    {
        public SheduleUnit SheduleUnit;

        public DeleteSheduleUnitMessage(object sender, SheduleUnit sheduleUnit) : base(sender)
        {
            SheduleUnit = sheduleUnit;
        }
    }
}
