// Part of the Unity engine stand-in: Screen (its size is the host's choice; default 1280x720).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static float dpi { get; set; } = 96f;

        /// <summary>-2: the system setting (SleepTimeout.SystemSetting in Unity).</summary>
        public static int sleepTimeout { get; set; } = -2;
    }
}
