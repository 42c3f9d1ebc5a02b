// Part of the Unity engine stand-in (UnityEngine.Time): follows the host's frame loop with a fixed step.
namespace UnityEngine
{
    public sealed class Time
    {
        private static float s_TimeScale = 1f;

        // Sums are kept in double so that whole steps add up without drift.
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_FixedTime;
        private static float s_FrameDeltaTime;

        public static float time { get { return (float)s_Time; } }

        // Scaled time for waits: a wait of whole steps ends on its step despite float rounding.
        internal static double Exact { get { return s_Time + 1e-6; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            float step = Host.Player.TimeStep;
            frameCount++;
            unscaledDeltaTime = step;
            s_UnscaledTime += step;
            deltaTime = s_FrameDeltaTime = step * s_TimeScale;
            s_Time += (double)step * s_TimeScale;
        }

        // The frame's next fixed step, while a whole fixedDeltaTime fits in the scaled time passed: the fixed
        // clock advances by it and deltaTime reads it during the step; after the last one deltaTime is the frame's again.
        internal static bool FixedStep()
        {
            deltaTime = s_FrameDeltaTime;
            if (s_FixedTime + fixedDeltaTime > Exact) return false;
            s_FixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = 0.0;
            deltaTime = unscaledDeltaTime = s_FrameDeltaTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
