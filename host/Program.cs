// The start: a console program that does the desktop platform's part for the core.
// Usage: dotnet run --project host -- --server http://127.0.0.1:PORT/ [--data FOLDER]
using welbeTra.Host;

string Option(string name, string fallback)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

var input = new LineInput(Console.In);
var launcher = new Launcher(Option("--server", null), Option("--data", "data"), input, Console.Out);
var screens = new ScreenConsole(launcher, Console.Out);
launcher.Start();
if (!launcher.WaitForScreen())
    Console.WriteLine("(no screen after start)");
screens.Show();
Console.WriteLine(ScreenConsole.Help);
while (await screens.Execute(input.ReadLine())) { }
