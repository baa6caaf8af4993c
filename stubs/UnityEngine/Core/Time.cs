// Stand-in for the Unity engine's Time: advanced by EngineLoop each frame, honouring timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_deltaTime;
        internal static bool s_inFixedUpdate;

        public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        /// <summary>
        /// Here this value changes only when the engine loop sets it, while Unity reads it from a
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
        internal static float LevelLoadTime { get; set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1.0f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void Reset()
        {
            s_deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = fixedUnscaledTime = 0.0f;
            realtimeSinceStartup = LevelLoadTime = 0.0f;
            frameCount = 0;
            timeScale = 1.0f;
            fixedDeltaTime = 0.02f;
        }
    }
}
