// Stand-in for the Unity player: loads the first scene (Logo), runs frames at a fixed step and
// stands in for the device and the screen with typed lines on stdin, one command a line. Without
// --server it starts the game server's stand-in in this process and points the game at it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float limit = 600f;
        bool verbose = false;
        GameServerStub.GameServer server = new GameServerStub.GameServer();
        for (int i = 0; i < args.Length; ++i)
        {
            switch (args[i])
            {
                case "--data": EngineLoop.DataRoot = args[++i]; break;
                case "--server": Environment.SetEnvironmentVariable("GAME_SERVER_URL", args[++i]); break;
                case "--limit": limit = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
                case "--verbose": verbose = true; break;
                case "--tutorial-done": server.NewAccountTutorial = 9; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        EngineLoop.LogHandler = (type, message) =>
        {
            if (verbose || type == LogType.Error || type == LogType.Exception) Console.Error.WriteLine("[" + type + "] " + message);
        };
        if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Start(0));
        Start();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Commands commands = new Commands(Console.Out);
        while (!EngineLoop.QuitRequested)
        {
            string line;
            if (lines.TryTake(out line, (int)(EngineLoop.FrameStep * 1000)))
            {
                if (!commands.Run(line)) break;
                continue;
            }
            if (lines.IsCompleted)
            {
                // stdin closed: run until the program quits or the time limit passes
                EngineLoop.RunUntil(() => false, Math.Max(0f, limit - Time.time));
                break;
            }
            EngineLoop.Step();
            if (Time.time >= limit) break;
        }
        return 0;
    }

    /// The scene table: scene name to the scene's root component.
    public static readonly Dictionary<string, string> SceneRoots = new Dictionary<string, string>
    {
        { "Logo", "LogoScene" }, { "Intro", "IntroScene" }, { "MainGNB", "MainGNBScene" },
        { "LoadingUI", "LoadingManager" }, { "Game", "GameManager" }, { "GameResult", "MVPUIManager" },
        { "Prologue", "PrologueScene" },
    };

    /// Fills the scene table and loads the first scene.
    public static void Start()
    {
        foreach (KeyValuePair<string, string> scene in SceneRoots)
            EngineLoop.Scenes[scene.Key] = typeof(Singleton<>).Assembly.GetType(scene.Value);
        EngineLoop.LoadScene("Logo");
    }
}
