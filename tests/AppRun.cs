using System.Collections.Concurrent;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Host;
using welbeTra.Stubs.Server;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The program as host/ joins it, on a fresh data folder, against the server stand-in started
    /// in-process on loopback. Questions the screens ask are answered from Answers, in order.
    /// </summary>
    public sealed class AppRun : IAsyncDisposable
    {
        public ServerApp Server { get; private set; }
        public Launcher Launcher { get; private set; }
        public ScreenConsole Screen { get; private set; }
        public StringWriter Output { get; } = new StringWriter();
        public ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        public object Current => Launcher.Current;

        public List<string> Alerts => Launcher.Interaction.Alerts;

        public static async Task<AppRun> StartAsync()
        {
            var run = new AppRun { Server = await ServerApp.StartAsync() };
            var data = Path.Combine(Path.GetTempPath(), "welbeTra-test-" + Guid.NewGuid().ToString("N"));
            var output = TextWriter.Synchronized(run.Output);
            run.Launcher = new Launcher(run.Server.BaseUri, data, new LineInput(new AnswerReader(run.Answers)), output);
            run.Screen = new ScreenConsole(run.Launcher, output);
            run.Launcher.Start();
            run.Launcher.WaitForScreen();
            return run;
        }

        /// <summary>
        /// Activates the device with the code and logs in (password: login + "123"), then waits for the
        /// cabinet's first sync.
        /// </summary>
        public static async Task<AppRun> LoggedInAsync(string activationCode, string login)
        {
            var run = await StartAsync();
            await run.Type($"set ActivationCode {activationCode}", "run ActivateCommand", $"set Login {login}", $"set Password {login}123", "run LoginCommand");
            await Until(() => run.Current is BaseCabinetViewModel cabinet && cabinet.SyncStatus == SyncStatus.Synced);
            return run;
        }

        /// <summary>
        /// Runs typed commands as a user would, one per line.
        /// </summary>
        public async Task Type(params string[] lines)
        {
            foreach (var line in lines)
                await Screen.Execute(line);
        }

        /// <summary>
        /// Waits until the condition holds (background work settles) or the time is up.
        /// </summary>
        public static async Task<bool> Until(Func<bool> condition, int milliseconds = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until)
            {
                if (condition())
                    return true;
                await Task.Delay(25);
            }
            return condition();
        }

        /// <summary>
        /// Stops the server stand-in, runs whileDown, then starts a fresh one (seed store) on the same port.
        /// </summary>
        public async Task RestartServerAsync(Func<Task> whileDown)
        {
            var port = new Uri(Server.BaseUri).Port;
            await Server.StopAsync();
            await whileDown();
            Server = await ServerApp.StartAsync(port);
        }

        public async ValueTask DisposeAsync()
        {
            await Server.StopAsync();
            try { Directory.Delete(Launcher.DataFolder, true); } catch (IOException) { }
        }

        private sealed class AnswerReader(ConcurrentQueue<string> answers) : TextReader
        {
            public override string ReadLine() => answers.TryDequeue(out var line) ? line : null;
        }
    }
}
