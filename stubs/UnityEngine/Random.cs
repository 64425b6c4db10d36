// Part of the Unity engine stand-in: UnityEngine.Random (xorshift128; the same seed gives the same sequence).
namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed;
        private static uint s0, s1, s2, s3;

        static Random() { InitState(0); }

        private static void InitState(int seed)
        {
            s_Seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static int seed { get => s_Seed; set => InitState(value); }

        // In [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // In [min, max): max is excluded unless min equals max.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(Next() % (uint)((long)max - min)));
            if (min > max) return (int)(min - (long)(Next() % (uint)((long)min - max)));
            return min;
        }
    }
}
