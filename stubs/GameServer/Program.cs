// Stand-in for the game's web server: the console entry, `--port P --data DIR`.
namespace GameServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        for (int i = 0; i < args.Length; i += 2)
        {
            if (i + 1 < args.Length && args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (i + 1 < args.Length && args[i] == "--data") data = args[i + 1];
            else
            {
                Console.Error.WriteLine("usage: GameServer [--port P] [--data DIR]");
                return 2;
            }
        }
        if (port == 0) port = Server.FreePort();

        using var server = Server.Start(port, data);
        Console.WriteLine($"Game server stand-in on http://127.0.0.1:{server.Port}/ (Ctrl+C stops)");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }
}
