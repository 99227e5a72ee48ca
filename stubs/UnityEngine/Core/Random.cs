// Stand-in for UnityEngine.Random (Unity engine random numbers): seedable (Stubs.Engine.SeedRandom), Unity's ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// The fixed seed gives the same numbers on every run, unlike Unity, which seeds itself at
        /// startup, and a given seed gives a different sequence from Unity's because the numbers
        /// come from System.Random.
        /// </summary>
        internal const int DefaultSeed = 12345;
        static System.Random rng = new System.Random(DefaultSeed);

        internal static void Seed(int seed) => rng = new System.Random(seed);

        // In [0, 1], both ends included.
        public static float value => (float)(rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max excluded; if max < min the result is in (max, min]; if equal, min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return minInclusive - rng.Next(0, minInclusive - maxExclusive);
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = insideUnitSphere;
                    float m = p.magnitude;
                    if (m > 1e-4f) return p / m;
                }
            }
        }

        // Uniformly distributed rotation.
        public static Quaternion rotation
        {
            get
            {
                double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2 * Math.PI, u3 = rng.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
