// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineHost.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }
}
