// Stand-in for the Unity engine's UnityEngine.Random, computed for real (backed by System.Random).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Rng = new System.Random();
        private static int s_Seed = Environment.TickCount;

        public static void InitState(int seed)
        {
            lock (s_Lock) { s_Seed = seed; s_Rng = new System.Random(seed); }
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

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

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = Range(0f, Mathf.PI * 2f), u3 = Range(0f, Mathf.PI * 2f);
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }

        public static Quaternion rotationUniform { get { return rotation; } }
    }
}
