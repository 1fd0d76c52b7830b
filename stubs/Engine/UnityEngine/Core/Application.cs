// Stand-in for UnityEngine.Application: scene loading by name through the player's scene table,
// data paths in the folder the player sets, quit and URL opening reported to the player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// URLs the game asked the device to open, newest last.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string loadedLevelName { get { return EngineLoop.loadedScene; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string streamingAssetsPath { get { return Folder("streaming"); } }
        public static string dataPath { get { return Folder("data"); } }

        static string Folder(string name)
        {
            if (EngineLoop.DataRoot == null)
                EngineLoop.DataRoot = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            string path = Path.Combine(EngineLoop.DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void LoadLevel(string name) { EngineLoop.RequestScene(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.RequestScene(name, true); }

        public static void Quit() { EngineLoop.QuitRequested = true; }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }
}
