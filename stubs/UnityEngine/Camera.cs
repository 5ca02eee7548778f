// Stand-in for the Unity engine (UnityEngine): Camera (nothing is rendered) and TransparencySortMode.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public TransparencySortMode transparencySortMode { get; set; }
    }

    public enum TransparencySortMode
    {
        Default,
        Orthographic
    }
}
