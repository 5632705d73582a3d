/*
 * MvvmCross messenger message carrying only a patient id string from the sender to its
 * subscribers.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class DeleteRelationshipMessage : MvxMessage
    {
        public string PatientId;

        public DeleteRelationshipMessage(object sender, string patientId) : base(sender)
        {
            PatientId = patientId;
        }
    }
}
