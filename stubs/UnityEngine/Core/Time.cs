// Stand-in for UnityEngine.Time (Unity engine): simulated clock, one fixed 1/60 s step per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        internal static double s_Time;
        internal static double s_Unscaled;
        internal static double s_FixedTime;
        internal static double s_LevelLoadTime;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : FrameStep * s_TimeScale; } }
        public static float fixedDeltaTime { get; set; } = FrameStep;
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float fixedUnscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float fixedUnscaledDeltaTime { get { return FrameStep; } }
        /// <summary>
        /// Real time here is the simulated unscaled clock, advanced by one fixed step per frame.
        /// Unity reads the wall clock, so its real time keeps moving even when frames stall.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get { return s_InFixed; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            s_Time += FrameStep * s_TimeScale;
            s_Unscaled += FrameStep;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_InFixed = false;
            s_TimeScale = 1f;
            fixedDeltaTime = FrameStep;
            frameCount = 0;
        }
    }
}
