// Stand-in for Unity's Random (UnityEngine): random numbers and points backed by System.Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Static random source shared by the whole game. The numbers differ from Unity's own generator; only the ranges and
    /// distributions match. Calls are serialised with a lock, so any thread may use it.
    /// </summary>
    public static class Random
    {
        private static readonly object Gate = new object();
        private static System.Random generator = new System.Random();

        /// <summary>Random float in [0, 1], both ends included.</summary>
        public static float value
        {
            get
            {
                lock (Gate)
                {
                    return (float)(generator.Next() / (double)(int.MaxValue - 1));
                }
            }
        }

        /// <summary>Random float between min and max, both included (order of the bounds does not matter).</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// Random int from min up to but not including max; returns min when they are equal.
        /// With max below min the result lies in (max, min].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            lock (Gate)
            {
                if (minInclusive < maxExclusive)
                {
                    return (int)(minInclusive + (long)(generator.NextDouble() * ((long)maxExclusive - minInclusive)));
                }
                return (int)(minInclusive - (long)(generator.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }

        private static double NextDouble()
        {
            lock (Gate)
            {
                return generator.NextDouble();
            }
        }

        /// <summary>Uniform point inside (or on) the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>Uniform point on the surface of the unit sphere.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = NextDouble() * 2.0 - 1.0;
                double angle = NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }
    }
}
