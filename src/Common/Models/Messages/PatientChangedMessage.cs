/*
 * MvvmCross messenger message carrying two patient id strings, the old one first and the new one
 * second; both may be any string, including null.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class PatientChangedMessage : MvxMessage
    {
        public string OldPatientId;
        public string NewPatientId;

        public PatientChangedMessage(object sender, string oldPatientId, string newPatientId) : base(sender)
        {
            OldPatientId = oldPatientId;
            NewPatientId = newPatientId;
        }
    }
}
