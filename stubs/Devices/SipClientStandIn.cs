// Stands in for the SIP telephony stack the platform supplied (not a real SIP client): it keeps the
// registered account and the current call in memory, raises the call events as the call moves on and
// shows on Output what it does, one line each.
using System;
using System.IO;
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

        /// <summary>
        /// Where the phone shows what it does (registration, ringing, dialling, answer, end); none when null.
        /// </summary>
        public TextWriter Output { get; set; }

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
            Show(complete ? $"registered {RegisteredAccount}" : "registration failed: address, extension or password missing");
        }

        /// <summary>
        /// Rings the caller's number on this line. Refused (false) when not registered or the line is busy.
        /// </summary>
        public bool SimulateIncomingCall(string callerId, string callerDisplay = null)
        {
            if (RegisteredAccount == null || CurrentCall != null)
            {
                Show($"call from {callerId} not put through: {Refusal()}");
                return false;
            }

            CurrentCall = new CallInformation { CallerId = callerId, CallerDisplay = callerDisplay, Dialed = SipExtension, DialedString = SipExtension };
            CallState = CallStateEnum.Ringing;
            IsIncomingCall = true;
            Show($"ringing: call from {callerId}");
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
                Show($"can't dial {destination}: {Refusal()}");
                CallState = CallStateEnum.Error;
                return;
            }

            CurrentCall = new CallInformation { CallerId = SipExtension, Dialed = destination, DialedString = destination };
            CallState = CallStateEnum.Ringing;
            IsIncomingCall = false;
            Show($"dialling {destination}");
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
            Show($"in call with {(IsIncomingCall ? CurrentCall.CallerId : CurrentCall.Dialed)}");
            IsIncomingCall = false;
            CallAnswer?.Invoke(this, EventArgs.Empty);
        }

        private void End(CallStateEnum state)
        {
            CurrentCall = null;
            CallState = state;
            IsIncomingCall = false;
            Show($"call {state.ToString().ToLowerInvariant()}");
            CallEnded?.Invoke(this, EventArgs.Empty);
        }

        private string Refusal()
        {
            return RegisteredAccount == null ? "not registered" : "line busy";
        }

        private void Show(string line)
        {
            Output?.WriteLine("[sip] " + line);
        }

        #endregion
    }
}
