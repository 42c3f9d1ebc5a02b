// Part of the Unity engine stand-in (UnityEngine.Random): one seedable generator for the whole engine.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // An int in [min, max); for max < min, in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return s_Rng.Next(min, max);
            return min - s_Rng.Next(0, min - max);
        }
    }
}
