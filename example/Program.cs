using System;
using System.IO;
using GameServer;
using UnityEngine;

/// <summary>
/// The host: `dotnet run --project example [-- --server URL] [--save DIR]`. Starts the server
/// stand-in unless a server is given, builds the scenes, loads Top and reads commands from
/// standard input, one a line, until `quit`, its end or the game quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string serverUrl = null;
        string save = "save";
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--server" && i + 1 < args.Length) {
                serverUrl = args[++i];
            } else if (args[i] == "--save" && i + 1 < args.Length) {
                save = args[++i];
            } else {
                Console.Error.WriteLine("usage: Example [--server URL] [--save DIR]");
                return 2;
            }
        }

        Server server = null;
        if (serverUrl == null) {
            server = Server.Start(Server.FreePort(), Path.Combine(AppContext.BaseDirectory, "data"));
            serverUrl = "http://127.0.0.1:" + server.Port + "/";
        }
        AppSettings.apiBaseUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
        AppSettings.photoBaseUrl = AppSettings.apiBaseUrl + "quiz/photos/";
        Directory.CreateDirectory(save);
        Application.persistentDataPath = Path.GetFullPath(save);
        Engine.Out.WriteLine("server " + AppSettings.apiBaseUrl + ", save " + Application.persistentDataPath);
        Engine.Out.WriteLine(Commands.Help);

        Scenes.Register();
        Engine.LoadScene("Top");
        Engine.RunFrame();

        var commands = new Commands();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line == string.Empty) {
                continue;
            }
            Engine.Out.WriteLine("> " + line);
            if (line == "quit") {
                break;
            }
            if (!line.StartsWith("#")) {
                commands.Run(line);
            }
        }
        if (Engine.QuitRequested) {
            Engine.Out.WriteLine("the game quit");
        }
        if (server != null) {
            server.Dispose();
        }
        return 0;
    }
}
