// Stand-in for UnityEngine.Time: a fixed 1/60 s a frame, scaled by timeScale; advanced by the EngineLoop.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Both follow the frame clock here: real time never advances between frames, unlike
        /// Unity's wall clock, and deltaTime is not smoothed.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float smoothDeltaTime => deltaTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount => frameCount;
        public static bool inFixedTimeStep { get; internal set; }

        internal static float levelLoadTime;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = levelLoadTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
