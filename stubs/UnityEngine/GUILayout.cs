// Stand-in for the Unity engine (UnityEngine): immediate-mode GUILayout; a button is "pressed" by EngineHost.PressGuiButton.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return EngineHost.guiPressed.Contains(text); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
    }

    public sealed class GUILayoutOption
    {
        public readonly string Kind;
        public readonly float Value;
        internal GUILayoutOption(string kind, float value) { Kind = kind; Value = value; }
    }
}
