// Stand-in for the Unity engine (UnityEngine): Screen (a 768-pixel-high display unless the host sets it) and SleepTimeout.
namespace UnityEngine
{
    public static class Screen
    {
        public static int height { get; set; } = 768;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
