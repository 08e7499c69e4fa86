// Stand-in for the Unity engine's UnityEngine.Mathf, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        /// <summary>
        /// This is always float.Epsilon, the smallest denormal, unlike Unity, which uses the
        /// smallest normal float instead on platforms that flush denormals to zero, such as ARM.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) value = min; else if (value > max) value = max;
            return value;
        }
        public static int Clamp(int value, int min, int max)
        {
            if (value < min) value = min; else if (value > max) value = max;
            return value;
        }
        public static float Clamp01(float value)
        {
            if (value < 0f) return 0f;
            if (value > 1f) return 1f;
            return value;
        }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Abs(target - current) <= maxDelta) return target;
            return current + Sign(target - current) * maxDelta;
        }
        public static float Repeat(float t, float length)
        {
            return Clamp(t - Floor(t / length) * length, 0f, length);
        }
    }

    // Formats floats the way Unity (Mono) prints them: invariant culture, "F<n>" rounded half away
    // from zero on the float's 7 significant digits (1.25 -> "1.3"), and no "-0.0".
    internal static class MathFormat
    {
        internal static string F(float v, string format)
        {
            string s = null;
            int digits = 2;
            if (!string.IsNullOrEmpty(format) && (format[0] == 'F' || format[0] == 'f')
                && (format.Length == 1 || int.TryParse(format.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out digits))
                && digits <= 28 && !float.IsNaN(v) && !float.IsInfinity(v) && Math.Abs(v) < 7.9e27f)
            {
                decimal d = Math.Round((decimal)v, digits, MidpointRounding.AwayFromZero);
                s = d.ToString("F" + digits, CultureInfo.InvariantCulture);
            }
            if (s == null) s = v.ToString(format, CultureInfo.InvariantCulture);
            if (s.Length > 1 && s[0] == '-')
            {
                bool zero = true;
                for (int i = 1; i < s.Length; i++) if (s[i] != '0' && s[i] != '.') { zero = false; break; }
                if (zero) s = s.Substring(1);
            }
            return s;
        }
    }
}
