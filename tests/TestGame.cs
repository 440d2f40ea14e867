using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// The engine is static: every test runs alone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game as the host starts it: a fresh engine, the game's static state back at its start, an
/// empty save folder, the server stand-in on a free loopback port and the host's scenes. Logs and
/// ads go to <see cref="Log"/>.
/// </summary>
public class TestGame : IDisposable
{
    public readonly Server Server;
    public readonly string Save;
    public readonly Commands Commands = new Commands();
    public readonly StringWriter Log = new StringWriter();

    public TestGame()
    {
        Engine.Reset();
        ResetStatics();
        DebugSettings.displayLog = true;
        Debug.logger.logEnabled = true;
        Engine.Out = Log;
        Application.version = "1.0.0";
        UnityEngine.Screen.width = 750;
        UnityEngine.Screen.height = 1334;
        Save = Path.Combine(Path.GetTempPath(), "quiz-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Save);
        Application.persistentDataPath = Save;
        Server = Server.Start(Server.FreePort(), Path.Combine(AppContext.BaseDirectory, "data"));
        AppSettings.apiBaseUrl = "http://127.0.0.1:" + Server.Port + "/";
        AppSettings.photoBaseUrl = AppSettings.apiBaseUrl + "quiz/photos/";
        Scenes.Register();
    }

    /// <summary>Loads a scene as the host does at its start and runs its first frame.</summary>
    public void Open(string scene)
    {
        Engine.LoadScene(scene);
        Engine.RunFrame();
    }

    public string Run(string line)
    {
        return Commands.Run(line);
    }

    public string Screen()
    {
        return Commands.Run("screen");
    }

    public void Wait(double seconds)
    {
        Engine.RunSeconds((float)seconds);
    }

    public string Stored(string key)
    {
        return LocalStorageUtils.Load(key);
    }

    public void Store(string key, string value)
    {
        LocalStorageUtils.Save(key, value);
    }

    /// <summary>The day so many days from today, as the game stores dates.</summary>
    public static string Day(int offset)
    {
        return DateTime.Now.AddDays(offset).ToString("yyyy/MM/dd");
    }

    public static T Find<T>(string path) where T : Component
    {
        return GameObject.Find(path).GetComponent<T>();
    }

    public string Text(string path)
    {
        return Find<UnityEngine.UI.Text>(path).text;
    }

    public void Dispose()
    {
        Assert.False(Log.ToString().Contains("Exception"), Log.ToString());
        Server.Dispose();
        Engine.Out = Console.Out;
        try { Directory.Delete(Save, true); } catch (IOException) { }
    }

    // The game's static fields as a new process has them, taken before any game code runs.
    static readonly List<(FieldInfo field, object value)> Initial = typeof(AppManager).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsInitOnly && !f.IsLiteral)
        .Select(f => (f, f.GetValue(null))).ToList();

    static void ResetStatics()
    {
        foreach (var (field, value) in Initial) {
            if (!(value is Array)) {
                (value as IList)?.Clear();
            }
            (value as IDictionary)?.Clear();
            field.SetValue(null, value);
        }
    }
}
