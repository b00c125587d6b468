// Stand-in for the Unity engine: plain data and maths types used by the game's scripts (Mathf).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
        public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }

        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        // Halves round to the even neighbour, as in Unity.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(params float[] values)
        {
            if (values == null || values.Length == 0) return 0f;
            float m = values[0];
            for (int i = 1; i < values.Length; i++) if (values[i] > m) m = values[i];
            return m;
        }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }

        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        // 2D gradient noise: hashed unit gradients on the integer lattice, quintic fade, mapped to [0, 1].
        public static float PerlinNoise(float x, float y)
        {
            // The result comes from this stub's own lattice hash and is clamped to [0, 1], so its
            // values differ from Unity's noise at the same coordinates, and Unity's own output can
            // fall slightly outside that range.
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int ix = (int)(long)fx, iy = (int)(long)fy;
            double dx = x - fx, dy = y - fy;
            double n00 = Grad(ix, iy, dx, dy);
            double n10 = Grad(ix + 1, iy, dx - 1, dy);
            double n01 = Grad(ix, iy + 1, dx, dy - 1);
            double n11 = Grad(ix + 1, iy + 1, dx - 1, dy - 1);
            double u = Fade(dx), v = Fade(dy);
            double nx0 = n00 + (n10 - n00) * u;
            double nx1 = n01 + (n11 - n01) * u;
            double n = nx0 + (nx1 - nx0) * v;            // within [-sqrt(1/2), sqrt(1/2)]
            double r = 0.5 + n * 0.7071067811865476;     // n / (2 * sqrt(1/2))
            return (float)(r < 0.0 ? 0.0 : (r > 1.0 ? 1.0 : r));
        }

        static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

        static double Grad(int ix, int iy, double dx, double dy)
        {
            unchecked
            {
                uint h = (uint)ix * 0x9E3779B1u ^ (uint)iy * 0x85EBCA77u;
                h ^= h >> 15; h *= 0x2C1B3C6Du;
                h ^= h >> 12; h *= 0x297A2D39u;
                h ^= h >> 15;
                double angle = (h & 15) * (Math.PI / 8.0);   // one of 16 unit directions
                return Math.Cos(angle) * dx + Math.Sin(angle) * dy;
            }
        }
    }
}
