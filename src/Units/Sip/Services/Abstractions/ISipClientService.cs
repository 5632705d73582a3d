/*
 * Declares a SIP client contract: settable credentials and an incoming-call flag, call control
 * methods, and three notification events.
 */
using System;

namespace welbeTra.Core.Units.Sip.Services.Abstractions
{
    public interface ISipClientService
    {
        string SipAddress { get; set; }
        string SipExtension { get; set; }
        string SipPassword { get; set; }
        bool IsIncomingCall { get; set; }
        void InitSipClient();
        void TestCall(string destination);
        void AnswerCall();
        void RejectCall();
        void Call(string destination);
        void CancelCall();
        void Unsubscribe();
        void Subscribe();
        void HangupCall();
        /// <summary>
        /// Unlike the other two events, this one passes a string argument.
        /// </summary>
        event EventHandler<string> IncomingCall;
        event EventHandler CallEnded;
        event EventHandler CallAnswer;
    }
}
