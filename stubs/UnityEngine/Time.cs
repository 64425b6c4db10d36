// Part of the Unity engine stand-in: Time, driven by EngineHost.Step with a simulated frame time (nothing sleeps).
namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_Unscaled, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f;
        internal static int s_Frame;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// realtimeSinceStartup here is the sum of simulated frame times, unlike Unity, which reads
        /// the real clock, so it stays fixed between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoad); } }
        public static int frameCount { get { return s_Frame; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float frameTime)
        {
            s_Frame++;
            s_UnscaledDelta = frameTime;
            s_Delta = frameTime * s_TimeScale;
            s_Time += s_Delta;
            s_Unscaled += frameTime;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_LevelLoad = 0;
            s_Delta = s_UnscaledDelta = 0f;
            s_TimeScale = 1f;
            s_Frame = 0;
        }
    }
}
