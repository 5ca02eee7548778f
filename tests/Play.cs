using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, with fresh data and content folders, and plays it through
/// the host's own input: Run, Click and the Screen it shows.
/// </summary>
public static class Play
{
    public static string Data, Content, Cloud;

    public static void Start(string scene = "PreLobby", Action setup = null)
    {
        string root = Path.Combine(Path.GetTempPath(), "casino-tests", Guid.NewGuid().ToString("N"));
        Content = Directory.CreateDirectory(Path.Combine(root, "content")).FullName;
        Cloud = Directory.CreateDirectory(Path.Combine(root, "cloud")).FullName;
        Restart(Path.Combine(root, "data"), scene, setup);
    }

    /// <summary>
    /// Starts the program again, as a new process would, on the device with that data folder (a new one: another
    /// device) and the same content and cloud.
    /// </summary>
    public static void Restart(string data, string scene = "PreLobby", Action setup = null)
    {
        // The cloud stand-in answers on pool threads: no waiting for the pool to grow while frames run.
        System.Threading.ThreadPool.SetMinThreads(8, 8);
        EngineHost.Reset();
        typeof(LobbyFullLogic).GetField("TriedFBSync", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(FacebookManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AppStore.TestPays = false;
        Data = Directory.CreateDirectory(data).FullName;
        EngineHost.PersistentDataPath = Data;
        PlatformConstants.S3_BASE = new Uri(Content).AbsoluteUri;
        Parse.ParseObject.ServerFolder = FB.ServerFolder = Cloud;
        FB.AccountName = null;
        if (setup != null) setup();
        Scenes.StartGame(scene);
    }

    /// <summary>Starts at PreLobby (again, on the device with that data folder, when given) and runs until the lobby shows.</summary>
    public static void Lobby(Action setup = null, string data = null)
    {
        if (data == null) Start("PreLobby", setup);
        else Restart(data, "PreLobby", setup);
        Run(2);
        Assert.Equal("LobbyFull", EngineHost.LoadedLevel);
    }

    public static void Run(float seconds) { Program.Run(seconds); }

    /// <summary>Runs frames until done; the cloud answers off the main thread, so real time passes too.</summary>
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
        {
            Run(0.1f);
            System.Threading.Thread.Sleep(20);
        }
    }

    public static void Click(string name, float wait = 0.1f)
    {
        Program.Click(name);
        Run(wait);
    }

    public static string Screen() { return Program.Screen(); }

    public static Engine.User User { get { return UserManager.Instance.User; } }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>The text an active object of that name shows.</summary>
    public static string Text(string name)
    {
        GameObject go = EngineHost.AllObjects.First(g => g.name == name && g.activeInHierarchy);
        return go.GetComponentInChildren<tk2dTextMesh>().text;
    }

    public static bool Shown(string name)
    {
        return EngineHost.AllObjects.Any(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>A file on the content server (the content folder).</summary>
    public static void Serve(string path, string text)
    {
        string file = Path.Combine(Content, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }
}
