/*
 * MvvmCross messenger message carrying one ShedulePOCO; ShedulePOCO.ClearSheduleCommand publishes
 * it with itself as both sender and payload.
 */
using welbeTra.Core.Common.Models.POCO;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class ClearScheduleMessage : MvxMessage
    {
        public ShedulePOCO Shedule;
        
        public ClearScheduleMessage(object sender, ShedulePOCO shedule) : base(sender)
        {
            Shedule = shedule;
        }
    }
}
