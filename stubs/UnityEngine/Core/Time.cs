// Part of the Unity engine stand-in: Time, the game clock advanced by the PlayerLoop each frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static float _timeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; } = 1f / 30f;

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; } = 1f / 30f;

        /// <summary>
        /// Unity smooths this over recent frames; here it is plain deltaTime, and fixedTime and
        /// timeSinceLevelLoad below are plain time, with no fixed step and no reset when a scene
        /// loads.
        /// </summary>
        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static float fixedTime
        {
            get { return time; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time; }
        }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)Clock.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Mathf.Max(0f, value); }
        }

        internal static void BeginFrame(float frameDeltaTime)
        {
            unscaledDeltaTime = frameDeltaTime;
            deltaTime = frameDeltaTime * _timeScale;
        }

        internal static void EndFrame()
        {
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            frameCount++;
        }

        internal static void ResetClock()
        {
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }
    }
}
