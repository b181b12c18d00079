// Stand-in for the game's web services, console start: GameServices [port] [dataDir] [wwwDir]
// (defaults: env GAME_SERVICES_PORT or 8765, env GAME_SERVICES_DATA or a temp folder, the www folder beside it).
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVICES_PORT");
        string data = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVICES_DATA");
        GameServicesServer server = new GameServicesServer();
        server.Start(string.IsNullOrEmpty(port) ? 8765 : int.Parse(port), args.Length > 2 ? args[2] : null, string.IsNullOrEmpty(data) ? null : data);
        Console.WriteLine("GameServices on " + server.Url + " serving " + server.WwwDir + ", recording to " + server.DataDir);
        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
        stop.WaitOne();
        server.Stop();
    }
}
