// Stand-in for the Unity engine (UnityEngine): Application (level loading at the end of the frame, quit, URLs, paths, the platform).
namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        // The host is a desktop program, never a web player.
        public static bool isWebPlayer { get { return false; } }

        public static void LoadLevel(string name) { LoadLevelAsync(name); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            EngineHost.levelToLoad = name;
            return EngineHost.levelOp = new AsyncOperation();
        }

        public static void Quit() { EngineHost.QuitRequested = true; }
        public static void OpenURL(string url) { EngineHost.LastOpenedUrl = url; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
