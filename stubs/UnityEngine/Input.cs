// Stand-in for the Unity engine (UnityEngine): Input and KeyCode; keys come from EngineHost.PressKey.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    public enum KeyCode
    {
        None,
        Escape
    }
}
