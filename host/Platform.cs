// The desktop platform's part, played by a console program: settings file, database path, network
// state, files, dialogs on the console, clipboard, version and device id, close and restart.
using System.Globalization;
using MvvmCross.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Reports.Enums;

namespace welbeTra.Host
{
    /// <summary>Settings kept as one JSON object in settings.json of the data folder.</summary>
    public class SettingsFileService : ISettingsBaseService
    {
        /// <summary>
        /// Full path of settings.json; every Set rewrites this whole file from _values.
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// All settings are held in memory, loaded once by the constructor. Locking on this object
        /// keeps a Set's change and its file write together and keeps Gets from reading halfway
        /// through a Set.
        /// </summary>
        private readonly JObject _values;

        public SettingsFileService(string dataFolder)
        {
            _path = Path.Combine(dataFolder, "settings.json");
            // A missing file starts an empty object. A file that is not valid JSON makes
            // JObject.Parse throw here, so the service is never built.
            _values = File.Exists(_path) ? JObject.Parse(File.ReadAllText(_path)) : new JObject();
        }

        /// <summary>
        /// The key defaults to the empty string, so all calls that pass no key share one entry. A
        /// null value is stored as a JSON null, which Get treats like a missing key.
        /// </summary>
        public void Set<T>(T value, string key = "")
        {
            lock (_values)
            {
                // The value is serialized with Json.NET's default serializer, so Get<T> must name
                // a type that can be read back from the same shape.
                _values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(_path, _values.ToString());
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is absent or holds null, and otherwise the token is
        /// converted to T. For example, after Set(5, "n"), Get(0, "n") gives 5, while after
        /// Set&lt;string&gt;(null, "n"), Get("x", "n") gives "x".
        /// </summary>
        public T Get<T>(T defaultValue = default, string key = "")
        {
            lock (_values)
                return _values.TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
        }
    }

    /// <summary>The SQLite file lives in the data folder.</summary>
    public class DatabaseFileService(string dataFolder) : IDatabaseConnectionService
    {
        /// <summary>
        /// Only joins the data folder and the name; it does not check whether the file exists.
        /// </summary>
        public string GetConnection(string databaseName) => Path.Combine(dataFolder, databaseName);
    }

    /// <summary>This machine is taken as connected; a test may switch it off.</summary>
    public class NetworkStateService : INetworkManagerService
    {
        /// <summary>
        /// A new instance reports a connection until InternetConnectionStatus is set.
        /// </summary>
        private InternetConnectionStatus _status = InternetConnectionStatus.InternetConnected;

        public InternetConnectionStatus InternetConnectionStatus
        {
            get => _status;
            // The event fires on every set, even when the value does not change.
            set { _status = value; OnConnectivityChanged?.Invoke(this, value); }
        }

        public event EventHandler<InternetConnectionStatus> OnConnectivityChanged;
    }

    /// <summary>Files go to the files folder of the data folder, temporary ones to the system's temp folder.</summary>
    public class FolderSaveFileService(string dataFolder, TextWriter output) : ISaveFileService
    {
        /// <summary>
        /// Full path of the most recent SaveFile; null until the first save.
        /// </summary>
        public string LastSaved { get; private set; }

        public void SaveFile(byte[] data, FileTypeEnum fileType, string defaultFileName)
        {
            var folder = Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName;
            // Report names carry dates ("01.02.2024"), so only the type's own extension counts as one.
            var extension = "." + fileType.ToString().ToLowerInvariant();
            // For FileTypeEnum Pdf and "Report 01.02.2024", the extension is ".pdf" and the result
            // is "Report 01.02.2024.pdf". A name already ending in ".PDF" is kept as it is.
            var name = defaultFileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase) ? defaultFileName : defaultFileName + extension;
            // Overwrites a file of the same name and records its path in the same step.
            File.WriteAllBytes(LastSaved = Path.Combine(folder, name), data);
            output.WriteLine($"[file saved] {LastSaved} ({data.Length} bytes)");
        }

        public Task<string> SaveTempFile(byte[] data)
        {
            // The name is a new GUID in 32-digit form and always ends in ".pdf", whatever the
            // bytes are. Callers get the path back and can remove the file through DeleteFile.
            var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.pdf");
            File.WriteAllBytes(path, data);
            return Task.FromResult(path);
        }

        public void DeleteFile(string path) => File.Delete(path);
    }

    /// <summary>Dialogs on the console: alerts are printed, questions are answered by the next input line.</summary>
    public class ConsoleInteractionService(LineInput input, TextWriter output) : IUserInteractionService
    {
        /// <summary>
        /// Every alert message, in the order shown; it is locked because alerts can arrive from
        /// background work.
        /// </summary>
        public List<string> Alerts { get; } = new();

        private string Ask(string kind, string message, string title)
        {
            // With a null title the text has two spaces in a row, which the Replace turns into
            // one, e.g. "[alert]  Saved" becomes "[alert] Saved".
            output.WriteLine($"[{kind}] {title} {message}".Replace("  ", " "));
            // The end of input gives an empty answer, which Yes reads as no.
            return input.ReadLine()?.Trim().ToLowerInvariant() ?? string.Empty;
        }

        /// <summary>
        /// Answers arrive trimmed and lower-cased from Ask, so "YES" counts. Only the listed
        /// answers are yes; anything else, including an empty line, is no.
        /// </summary>
        private static bool Yes(string answer) => answer is "y" or "yes" or "ok" or "1" or "так" or "да";

        public void Confirm(string message, Action okAction, string title = null, string okButtonText = "OK", string cancelButtonText = "Cancel", bool cancellable = true)
        {
            // On a no, the callback is not run at all.
            if (Yes(Ask("confirm y/n", message, title))) okAction?.Invoke();
        }

        public void Confirm(string message, Action<bool> okAction, string title = null, string okButtonText = "OK", string cancelButtonText = "Cancel", bool cancellable = true)
            => okAction?.Invoke(Yes(Ask("confirm y/n", message, title)));

        public Task<bool> ConfirmAsync(string message, string title = null, string okButtonText = null, string cancellButtontext = null, bool cancellable = true)
            => Task.FromResult(Yes(Ask("confirm y/n", message, title)));

        /// <summary>
        /// Alerts never wait for input: the message is recorded, printed and acknowledged with true
        /// at once.
        /// </summary>
        public void Alert(string message, Action<bool> okAction = null, string title = null, string okButtonText = "OK")
        {
            lock (Alerts) Alerts.Add(message);
            output.WriteLine($"[alert] {title} {message}".Replace("  ", " "));
            okAction?.Invoke(true);
        }

        public Task<bool> AlertAsync(string message, string title = null, string okButtonText = "OK")
        {
            Alert(message, null, title, okButtonText);
            return Task.FromResult(true);
        }

        public void Input(string message, Action<string> okAction, string placeholder = null, string title = null, string okButtonText = "OK", string cancelButtonText = "Cancel", string initialText = null)
        {
            output.WriteLine($"[input] {title} {message}".Replace("  ", " "));
            // Unlike Ask, the line is passed on raw, untrimmed and with its case kept, and it is
            // null at the end of input.
            okAction?.Invoke(input.ReadLine());
        }

        public Task<string> InputAsync(string message, string placeholder = null, string title = null, string okButtonText = "OK", string cancelButtonText = "Cancel", string initialText = null)
        {
            output.WriteLine($"[input] {title} {message}".Replace("  ", " "));
            return Task.FromResult(input.ReadLine());
        }

        public Task<ThreeButtonResult> ThreeButtonConfirm(string message, string title = "", string okButtonText = null, string cancellButtontext = null, bool cancellable = true)
        {
            var answer = Ask("choose y/n/c", message, title);
            // "y" gives Yes, "n" or "no" gives No, and anything else, such as "c" or an empty
            // line, gives Cancel.
            return Task.FromResult(Yes(answer) ? ThreeButtonResult.Yes : answer is "n" or "no" ? ThreeButtonResult.No : ThreeButtonResult.Cancel);
        }
    }

    /// <summary>Version, device id (kept in the data folder), clipboard from clipboard.txt, close and restart.</summary>
    public class ConsolePlatformService(string dataFolder, Action restart, Action close) : IPlatformService
    {
        public string Version => typeof(ConsolePlatformService).Assembly.GetName().Version?.ToString(3);

        public string UniqueId
        {
            get
            {
                var path = Path.Combine(dataFolder, "device-id");
                // The id is created on the first read and then reused, so it stays the same across
                // restarts for as long as the data folder is kept.
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path);
            }
        }

        /// <summary>
        /// A value set here takes precedence over clipboard.txt.
        /// </summary>
        public string Clipboard { get; set; }

        public TryResult<string> TryGetTextFromClipboard()
        {
            var path = Path.Combine(dataFolder, "clipboard.txt");
            // A non-null Clipboard is used even when it is empty, so an empty string set here
            // gives a failed result without the file being read.
            var text = Clipboard ?? (File.Exists(path) ? File.ReadAllText(path).Trim() : null);
            // A file that is blank after trimming also counts as an empty clipboard.
            return string.IsNullOrEmpty(text) ? TryResult.Unsucceed<string>() : TryResult.Create(true, text);
        }

        /// <summary>
        /// Launcher passes its own Start here, so a restart rebuilds the container in the same
        /// process.
        /// </summary>
        public void RestartApplication() => restart();

        /// <summary>
        /// Launcher passes an action that sets its Closed flag, which ScreenConsole.Execute then
        /// returns as the end of the command loop.
        /// </summary>
        public void CloseApplication() => close();
    }

    /// <summary>The binder's texts come from the core's translator.</summary>
    public class TranslatorTextProvider : IMvxTextProvider
    {
        /// <summary>
        /// The namespace and type keys are ignored, so the same name gives the same text on every
        /// view model.
        /// </summary>
        public string GetText(string namespaceKey, string typeKey, string name) => Translator.GetText(name);
    }
}
