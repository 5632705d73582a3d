using welbeTra.Core.Units.Sip.Enums;
using welbeTra.Core.Units.Sip.Models;
using welbeTra.Core.Units.Sip.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.General
{
    /// <summary>
    /// Shows the caller number and display name for one call, taken from the navigation parameter
    /// in Prepare.
    /// </summary>
    public class PhoneViewModel : BaseViewModel
    {
        private readonly ISipClientService _sipClientService;
        private string _callerId;
        private string _callerName;
        private CallInformation _callInformation;
        private MvxCommand _callCommand;
        private MvxCommand _endCallCommand;

        public PhoneViewModel(ISipClientService sipClientService)
        {
            _sipClientService = sipClientService;
        }

        public override void Prepare(ViewModelParameter parameter)
        {
            // With no parameter the caller fields stay unset and the view shows empty values.
            if (parameter == null)
                return;
            // CallInformation is set before the caller fields, which are copied from it; a
            // parameter that deserializes to null makes the next line throw.
            CallInformation = parameter.Deserialize<CallInformation> ();

            CallerId = CallInformation.CallerId;
            CallerName = CallInformation.CallerDisplay;
        }

        public string CallerId
        {
            get { return _callerId; }
            set { SetProperty(ref _callerId, value); }
        }

        public string CallerName
        {
            get { return _callerName; }
            set { SetProperty(ref _callerName, value); }
        }

        public CallInformation CallInformation
        {
            get { return _callInformation; }
            set
            {
                SetProperty(ref _callInformation, value);
            }
        }

        /// <summary>
        /// Built lazily and cached, so every binding shares one command instance; it dials the
        /// caller number shown.
        /// </summary>
        public IMvxCommand CallCommand
        {
            get
            {
				return _callCommand ?? (_callCommand = new MvxCommand (() => {
					_sipClientService.Call(CallerId);
				}));
              
            }
        }

        public IMvxCommand EndCallCommand
        {
            get
            {
				return _endCallCommand ?? (_endCallCommand = new MvxCommand (() => {
					// A call still ringing out is cancelled, one in progress is hung up; the
					// client ignores whichever does not apply.
					_sipClientService.CancelCall();
					_sipClientService.HangupCall();
				}));
            }
        }

        /// <summary>
        /// Only the Completed state is matched, and it takes no action.
        /// </summary>
        private void CallStateChanged(object sender, CallStateEnum callState)
        {
            switch(callState)
            {
                case CallStateEnum.Completed:
                    break;
            }
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
