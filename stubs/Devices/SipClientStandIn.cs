// Stands in for the SIP telephony stack the platform supplied (not a real SIP client): it keeps the
// registered account and the current call in memory and raises the call events as the call moves on.
using System;
using welbeTra.Core.Units.Sip.Enums;
using welbeTra.Core.Units.Sip.Models;
using welbeTra.Core.Units.Sip.Services.Abstractions;

namespace welbeTra.Devices
{
    /// <summary>
    /// Internet phone held in memory. One call at a time; incoming calls come from SimulateIncomingCall.
    /// </summary>
    public class SipClientStandIn : ISipClientService
    {
        #region Properties

        public string SipAddress { get; set; }

        public string SipExtension { get; set; }

        public string SipPassword { get; set; }

        public bool IsIncomingCall { get; set; }

        public SipRegistrationStateEnum RegistrationState { get; private set; }

        /// <summary>
        /// "extension@address" once registered, otherwise null.
        /// </summary>
        public string RegisteredAccount { get; private set; }

        /// <summary>
        /// Number of Subscribe calls not yet matched by Unsubscribe.
        /// </summary>
        public int Subscribers { get; private set; }

        /// <summary>
        /// The call in progress, or null when the line is free.
        /// </summary>
        public CallInformation CurrentCall { get; private set; }

        /// <summary>
        /// State of the current call, or of the last one once it has ended.
        /// </summary>
        public CallStateEnum? CallState { get; private set; }

        #endregion

        #region Events

        public event EventHandler<string> IncomingCall;

        public event EventHandler CallEnded;

        public event EventHandler CallAnswer;

        #endregion

        #region Methods

        /// <summary>
        /// Registers the account from the address, extension and password; any of them empty is a
        /// registration error.
        /// </summary>
        public void InitSipClient()
        {
            var complete = !string.IsNullOrEmpty(SipAddress) && !string.IsNullOrEmpty(SipExtension) &&
                           !string.IsNullOrEmpty(SipPassword);
            RegistrationState = complete ? SipRegistrationStateEnum.RegistrationSucceeded : SipRegistrationStateEnum.Error;
            RegisteredAccount = complete ? $"{SipExtension}@{SipAddress}" : null;
        }

        /// <summary>
        /// Rings the caller's number on this line. Refused (false) when not registered or the line is busy.
        /// </summary>
        public bool SimulateIncomingCall(string callerId, string callerDisplay = null)
        {
            if (RegisteredAccount == null || CurrentCall != null)
                return false;

            CurrentCall = new CallInformation { CallerId = callerId, CallerDisplay = callerDisplay, Dialed = SipExtension, DialedString = SipExtension };
            CallState = CallStateEnum.Ringing;
            IsIncomingCall = true;
            IncomingCall?.Invoke(this, callerId);
            return true;
        }

        /// <summary>
        /// Dials out; the call rings until it is cancelled. Not registered or busy: the call state is Error.
        /// </summary>
        public void Call(string destination)
        {
            if (RegisteredAccount == null || CurrentCall != null)
            {
                CallState = CallStateEnum.Error;
                return;
            }

            CurrentCall = new CallInformation { CallerId = SipExtension, Dialed = destination, DialedString = destination };
            CallState = CallStateEnum.Ringing;
            IsIncomingCall = false;
        }

        /// <summary>
        /// A test call goes to an echo line, which answers at once.
        /// </summary>
        public void TestCall(string destination)
        {
            Call(destination);
            if (CallState == CallStateEnum.Ringing)
                Connect();
        }

        public void AnswerCall()
        {
            if (IsIncomingCall && CallState == CallStateEnum.Ringing)
                Connect();
        }

        public void RejectCall()
        {
            if (IsIncomingCall && CallState == CallStateEnum.Ringing)
                End(CallStateEnum.Rejected);
        }

        public void CancelCall()
        {
            if (!IsIncomingCall && CallState == CallStateEnum.Ringing)
                End(CallStateEnum.Cancelled);
        }

        public void HangupCall()
        {
            if (CallState == CallStateEnum.InCall)
                End(CallStateEnum.Completed);
        }

        public void Subscribe()
        {
            Subscribers++;
        }

        public void Unsubscribe()
        {
            if (Subscribers > 0)
                Subscribers--;
        }

        #endregion

        #region Private methods

        private void Connect()
        {
            CallState = CallStateEnum.InCall;
            IsIncomingCall = false;
            CallAnswer?.Invoke(this, EventArgs.Empty);
        }

        private void End(CallStateEnum state)
        {
            CurrentCall = null;
            CallState = state;
            IsIncomingCall = false;
            CallEnded?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
