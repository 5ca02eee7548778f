// Stand-in for the Unity engine (UnityEngine): immediate-mode GUILayout; a button is "pressed" by EngineHost.PressGuiButton.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return EngineHost.guiPressed.Contains(text); }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    // Sizes are for the layout; nothing is drawn here.
    public sealed class GUILayoutOption
    {
    }
}
