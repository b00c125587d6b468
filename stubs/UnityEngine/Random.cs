// Stand-in for the Unity engine: plain data and maths types used by the game's scripts (Random).
// Own deterministic generator: xorshift128 seeded from the int seed through splitmix64.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed;
        static uint s0, s1, s2, s3;

        static Random() { InitState(Environment.TickCount); }

        /// <summary>
        /// The message names Random.state, which this stub does not have; reseeding goes through
        /// InitState alone, called directly or through this setter.
        /// </summary>
        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            ulong sm = (ulong)(uint)seed;
            ulong a = SplitMix(ref sm), b = SplitMix(ref sm);
            s0 = (uint)a; s1 = (uint)(a >> 32); s2 = (uint)b; s3 = (uint)(b >> 32);
            if ((s0 | s1 | s2 | s3) == 0) s0 = 1;
        }

        static ulong SplitMix(ref ulong x)
        {
            unchecked
            {
                x += 0x9E3779B97F4A7C15UL;
                ulong z = x;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                return z ^ (z >> 31);
            }
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // Uniform in [0, 1], both ends included.
        static double NextInclusive() { return (NextUInt() >> 8) / 16777215.0; }

        public static float value { get { return (float)NextInclusive(); } }

        // min inclusive, max inclusive.
        public static float Range(float min, float max)
        {
            return (float)(min + ((double)max - min) * NextInclusive());
        }

        // min inclusive, max exclusive; Range(n, n) is n; with max < min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            ulong span = (ulong)Math.Abs((long)max - min);
            long offset = (long)((NextUInt() * span) >> 32);
            return (int)(max > min ? min + offset : min - offset);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(NextInclusive());
                double a = NextInclusive() * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = NextInclusive() * 2.0 - 1.0;
                double a = NextInclusive() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 d = onUnitSphere;
                float r = (float)Math.Cbrt(NextInclusive());
                return d * r;
            }
        }
    }
}
