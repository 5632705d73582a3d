/*
 * Backs the settings screen. The constructor loads the SIP credentials, the PBX permission, the
 * language list and the serial port and speed choices from the injected services. Edits to the
 * port, the speed or the SIP fields are written through to their services as soon as they are set,
 * but a language change is applied only by the save command, which then closes the view.
 * Initialize subscribes the SIP client service and OnDestroy unsubscribes it, so the two calls
 * form a pair. The remaining commands test the fiscal printer link, initialise the SIP client or
 * open the phone view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Sip.Services.Abstractions;
using welbeTra.Core.Units.Sip.Models;
using welbeTra.Core.Units.Sip.Enums;
using welbeTra.Core.PlatformAbstractions;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Permissions.Abstractions;

namespace welbeTra.Core.ViewModels.General
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Fields

        private readonly ISettingsService _settingsService;
        private readonly ISipClientService _sipClientService;
        private readonly IComPortService _comPortService;
        private readonly ISettingsBaseService _settingsBaseService;
        private readonly IUnisystemFrService _unisystemFrService;
        private readonly IPermissionService _permissionService;

        private bool _canEditPbx;

        private ComPort _selectedPort;
        private List<ComPort> _comPorts;
        private int _selectedPortSpeed;
        private List<int> _portsSpeedSpeedItemsSource;

        private MvxCommand _testFrCommand;
        private MvxAsyncCommand _saveCommand;
        private MvxCommand _testSipCommand;
        private MvxAsyncCommand _testCallCommand;

        private MvxObservableCollection<AudioDevice> _microphonesItemsSource;
        private MvxObservableCollection<AudioDevice> _speakersItemsSource;
        private MvxObservableCollection<string> _itemsSource;
        private string _currentLanguage;

        private string _sipAddress;
        private string _sipExtension;
        private string _sipPassword;

        #endregion

        #region .ctor

        public SettingsViewModel(
            ISettingsService settingsService,
            ISipClientService sipClientService,
            IComPortService comPortService,
            ISettingsBaseService settingsBaseService,
            IUnisystemFrService unisystemFrService,
            IPermissionService permissionService)
        {
            _settingsService = settingsService;
            _sipClientService = sipClientService;
            _comPortService = comPortService;
            _settingsBaseService = settingsBaseService;
            _unisystemFrService = unisystemFrService;
            _permissionService = permissionService;

            // The backing fields are set directly rather than through the properties, so the
            // constructor does not write these values straight back to the SIP client service.
            _sipAddress = _sipClientService.SipAddress;
            _sipPassword = _sipClientService.SipPassword;
            _sipExtension = _sipClientService.SipExtension;

            CanEditPbx = _permissionService.CanEditPbx;
            
            ItemsSource = new MvxObservableCollection<string>(settingsService.Languages);
            CurrentLanguage = _settingsService.CurrentCultureInfoKey;

            // The speed setter always runs here, so it saves the speed and calls InitFrClient
            // during construction.
            PortsSpeedItemsSource = _comPortService.GetComPortsSpeed();
            // A speed that was never saved reads as 0.
            var selectedPortSpeed = _settingsBaseService.Get(0, "SelectedPortSpeed");
            // FirstOrDefault on a list of ints yields 0 when there is no match. For example, a
            // saved 9600 that is missing from the speed list becomes 0, and the setter then saves
            // that 0.
            SelectedPortSpeed = PortsSpeedItemsSource.FirstOrDefault(x => x == selectedPortSpeed);

            ComPorts = _comPortService.GetComPorts();
            // A port that was never saved comes back as null, so the setter is skipped and no port
            // is written or initialised by this step.
            var selectedComPort = _settingsBaseService.Get<ComPort>(null, "SelectedPort");
            if (selectedComPort != null)
                SelectedPort = ComPorts.FirstOrDefault(x => x.Id == selectedComPort.Id);
        }

        /// <summary>
        /// The title is set before the base call runs.
        /// </summary>
        protected override void RefreshLocale()
        {
            Title = Translator.GetText("SettingsTitle");            //Settings

            base.RefreshLocale();
        }

        /// <summary>
        /// The subscription made here is released in OnDestroy.
        /// </summary>
        public override async Task Initialize()
        {
            _sipClientService.Subscribe();
        }

        

        private async Task InitializeSip()
        {
        }

        #endregion

        #region Implementation


        #region Properties and Commands


        public bool CanEditPbx
        {
            get { return _canEditPbx; }
            set { SetProperty(ref _canEditPbx, value); }
        }

        /// <summary>
        /// The setter saves the value and reinitialises the fiscal printer client before
        /// SetProperty. Both steps therefore run even when the value is unchanged, and both finish
        /// before the view is notified.
        /// </summary>
        public ComPort SelectedPort
        {
            get { return _selectedPort; }
            set
            {
                _settingsBaseService.Set(value, "SelectedPort");

                _unisystemFrService.InitFrClient();

                SetProperty(ref _selectedPort, value);
            }
        }

        public List<ComPort> ComPorts
        {
            get { return _comPorts; }
            set { SetProperty(ref _comPorts, value); }
        }

        /// <summary>
        /// Follows the same order as SelectedPort: save the speed, reinitialise the client, then
        /// notify the view.
        /// </summary>
        public int SelectedPortSpeed
        {
            get { return _selectedPortSpeed; }
            set
            {
                _settingsBaseService.Set(value, "SelectedPortSpeed");

                _unisystemFrService.InitFrClient();

                SetProperty(ref _selectedPortSpeed, value);
            }
        }

        public List<int> PortsSpeedItemsSource
        {
            get { return _portsSpeedSpeedItemsSource; }
            set { SetProperty(ref _portsSpeedSpeedItemsSource, value); }
        }

        /// <summary>
        /// Each command is built once on first access and cached in its field.
        /// </summary>
        public IMvxCommand TestFrCommand
        {
            get
            {
                return _testFrCommand ??
                       (_testFrCommand = new MvxCommand(() =>
                       {
                           // The client is reinitialised first, so the test uses the port and
                           // speed that are selected now.
                           _unisystemFrService.InitFrClient();

                           var printReceiptResult = _unisystemFrService.PrintEmptyReceipt();
                           
                           // When the empty receipt fails, the command simply ends and the user
                           // sees no message.
                           if (!printReceiptResult.OperationSucceed)
                           {
                               return;
                           }

                       }));
            }
        }

        /// <summary>
        /// Only the language needs applying here, because the port, speed and SIP values were
        /// already saved by their setters.
        /// </summary>
        public IMvxAsyncCommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new MvxAsyncCommand(async () =>
                       {
                           _settingsService.ChangeLanguage(CurrentLanguage);

                           // The language is changed before the view closes.
                           await NavigationService.Close(this);
                       }));
            }
        }

        public IMvxCommand TestSipCommand
        {
            get
            {
                return _testSipCommand ??
                       (_testSipCommand = new MvxCommand(() =>
                       {
                           // Uses whatever address, extension and password the setters last pushed
                           // into the service.
                           _sipClientService.InitSipClient(); 
                       }));
            }
        }

        public IMvxAsyncCommand TestCallCommand
        {
            get
            {
                return _testCallCommand ??
                       (_testCallCommand = new MvxAsyncCommand(async () =>
                       {
                           // Opens the phone view with no parameter, so the default null is
                           // passed.
                           await ShowPhoneViewModel();
                       }));
            }
        }


        /// <summary>
        /// The parameter is null for a test call and carries the call details for an incoming call.
        /// </summary>
        private async Task ShowPhoneViewModel(ViewModelParameter parameter = null)
        {
            await NavigationService.Navigate<PhoneViewModel, ViewModelParameter>(parameter);
        }


        public MvxObservableCollection<AudioDevice> MicrophonesItemsSource
        {
            get { return _microphonesItemsSource; }
            set { SetProperty(ref _microphonesItemsSource, value); }
        }

        public MvxObservableCollection<AudioDevice> SpeakersItemsSource
        {
            get { return _speakersItemsSource; }
            set { SetProperty(ref _speakersItemsSource, value); }
        }

        public MvxObservableCollection<string> ItemsSource
        {
            get { return _itemsSource; }
            set { SetProperty(ref _itemsSource, value); }
        }

        /// <summary>
        /// The setter only holds the choice for the view; SaveCommand is what applies it through
        /// ChangeLanguage.
        /// </summary>
        public string CurrentLanguage
        {
            get { return _currentLanguage; }
            set { SetProperty(ref _currentLanguage, value); }
        }

        /// <summary>
        /// Each SIP setter pushes the new value to the client service before updating its own
        /// field, so the service always holds the latest edit even before SetProperty notifies the
        /// view.
        /// </summary>
        public string SipAddress
        {
            get { return _sipAddress; }
            set
            {
                _sipClientService.SipAddress = value;
                SetProperty(ref _sipAddress, value);
            }
        }

        public string SipExtension
        {
            get { return _sipExtension; }
            set
            {
                _sipClientService.SipExtension = value;
                SetProperty(ref _sipExtension, value);
            }
        }

        public string SipPassword
        {
            get { return _sipPassword; }
            set
            {
                _sipClientService.SipPassword = value;
                SetProperty(ref _sipPassword, value);
            }
        }
        #endregion


        #region Events 

        /// <summary>
        /// Shows the new registration state as its enum name, produced by string interpolation.
        /// </summary>
        private async void SipRegistrationStateChanged(object sender, SipRegistrationStateEnum registrationState)
        {
            var result = await UserInteractionService.AlertAsync($"{registrationState}");
        }

        private async void IncomingCallReceived(object sender, CallInformation e)
        {
            // Wraps the incoming call information in a ViewModelParameter and opens the phone view
            // with it.
            await ShowPhoneViewModel(new ViewModelParameter( e));
        }

        public override void OnDestroy()
        {
            // Pairs with the Subscribe call in Initialize.
            _sipClientService.Unsubscribe();
        }

        private async void PlayBackAudioDevicesChanged(object sender, EventArgs e)
        {
        }

        private async void CaptureAudioDevicesChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any change in audio devices reruns the SIP setup step.
        /// </summary>
        private async void AudioDevicesChanged(object sender, EventArgs e)
        {
            await InitializeSip();
        }

        #endregion 


        #endregion
    }
}
