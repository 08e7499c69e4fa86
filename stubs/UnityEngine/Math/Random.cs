// Stand-in for the Unity engine's UnityEngine.Random, computed for real (backed by System.Random).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Rng = new System.Random();

        // A float in [0, 1], both ends included.
        public static float value
        {
            get
            {
                int n;
                lock (s_Lock) { n = s_Rng.Next(); }
                return (float)(n / (double)(int.MaxValue - 1));
            }
        }

        // Inclusive of both ends.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // max is exclusive; if max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive);
            long r;
            lock (s_Lock) { r = s_Rng.NextInt64(span); }
            return minInclusive < maxExclusive ? (int)(minInclusive + r) : (int)(minInclusive - r);
        }
    }
}
