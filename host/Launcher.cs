// The platform's start-up, played by a console program: it registers the platform services and the
// MvvmCross stand-in's parts, points the server addresses at the given server, initialises the core
// and starts its first screen.
using System.Globalization;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Sip.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Devices;

namespace welbeTra.Host
{
    public class Launcher
    {
        private readonly TextWriter _output;

        public Launcher(string server, string dataFolder, LineInput input, TextWriter output)
        {
            DataFolder = Directory.CreateDirectory(dataFolder).FullName;
            _output = output;
            Settings = new SettingsFileService(DataFolder);
            Interaction = new ConsoleInteractionService(input, output);
            Files = new FolderSaveFileService(DataFolder, output);
            Platform = new ConsolePlatformService(DataFolder, Start, () => Closed = true);
            // The devices show what they print or do on the console.
            Phone.Output = output;
            if (server != null)
            {
                // The core's addresses keep their defaults unless a server is given.
                var http = server.EndsWith("/") ? server : server + "/";
                SettingUriData.BaseUri = http;
                SettingUriData.BaseWsUri = "ws" + http.Substring(4);
                SettingUriData.GoogleMapsUri = http;
            }
        }

        public string DataFolder { get; }
        public SettingsFileService Settings { get; }
        public ConsoleInteractionService Interaction { get; }
        public FolderSaveFileService Files { get; }
        public NetworkStateService Network { get; private set; } = new NetworkStateService();
        public ConsolePlatformService Platform { get; }
        public SipClientStandIn Phone { get; } = new SipClientStandIn();
        /// <summary>The register keeps its cash and shift across restarts, as a device would.</summary>
        public FiscalRegisterStandIn FiscalRegister { get; private set; }
        public MvxNavigationService Navigation { get; private set; }
        public bool Closed { get; private set; }

        public IMvxViewModel Current => Navigation?.Stack.LastOrDefault();

        /// <summary>
        /// Starts the app as the platform does, on a fresh container; a restart does the same.
        /// </summary>
        public void Start()
        {
            if (Navigation != null)
            {
                // A restart ends the running app: its live link is closed and let go.
                var socket = Mvx.Resolve<ISocketAdapterService>();
                socket.CloseAsync().ContinueWith(_ => (socket as IDisposable)?.Dispose());
                Network = new NetworkStateService();
            }
            Mvx.ClearAll();
            Navigation = new MvxNavigationService();
            // A closed screen's view is destroyed, and the view calls its view model's OnDestroy.
            var shown = new List<IMvxViewModel>();
            Navigation.StackChanged += (sender, e) =>
            {
                var stack = ((MvxNavigationService)sender).Stack;
                List<IMvxViewModel> closed;
                lock (shown) { closed = shown.Except(stack).ToList(); shown.Clear(); shown.AddRange(stack); }
                closed.OfType<BaseViewModel>().ToList().ForEach(viewModel => viewModel.OnDestroy());
                // The last screen closed is the main window closed: the program ends.
                if (closed.Count > 0 && stack.Count == 0 && sender == Navigation)
                    Platform.CloseApplication();
            };
            Mvx.RegisterSingleton<IMvxNavigationService>(Navigation);
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<IMvxTextProvider>(new TranslatorTextProvider());
            Mvx.RegisterSingleton<ISettingsBaseService>(Settings);
            Mvx.RegisterSingleton<IDatabaseConnectionService>(new DatabaseFileService(DataFolder));
            Mvx.RegisterSingleton<INetworkManagerService>(Network);
            Mvx.RegisterSingleton<ISaveFileService>(Files);
            Mvx.RegisterSingleton<IUserInteractionService>(Interaction);
            Mvx.RegisterSingleton<IPlatformService>(Platform);
            Mvx.RegisterSingleton<IUnisystemFrService>(FiscalRegister ??= new FiscalRegisterStandIn(Settings) { Output = _output });
            Mvx.RegisterSingleton<IComPortService>(new ComPortStandIn());
            Mvx.RegisterSingleton<ISipClientService>(Phone);

            new App().Initialize();
            // The stored language is the platform's to apply at start.
            Translator.CultureInfo = new CultureInfo(Mvx.Resolve<ISettingsService>().CurentCultureInfo);
            Mvx.Resolve<IMvxAppStart>().Start();
        }

        /// <summary>
        /// Waits until a screen is shown (the start runs in the background).
        /// </summary>
        public bool WaitForScreen(int milliseconds = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (Current == null && DateTime.UtcNow < until)
                Thread.Sleep(20);
            return Current != null;
        }
    }

    /// <summary>
    /// One source of input lines shared by the command loop and the console dialogs.
    /// </summary>
    public class LineInput(TextReader reader)
    {
        public string ReadLine()
        {
            lock (reader) return reader.ReadLine();
        }
    }
}
