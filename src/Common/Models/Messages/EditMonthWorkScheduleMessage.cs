/*
 * MvvmCross messenger message carrying a UserShedulePOCO, published by its
 * EditMonthScheduleCommand. Unlike the other messages, the constructor takes the data first and
 * the sender second.
 */
using welbeTra.Core.Common.Models.POCO;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class EditMonthWorkScheduleMessage : MvxMessage
    {
        public UserShedulePOCO UserSchedule;

        public EditMonthWorkScheduleMessage(UserShedulePOCO data, object sender) : base(sender)
        {
            UserSchedule = data;
        }
    }
}
