// Stand-in for UnityEngine.Random: a seeded generator; int Range excludes max, float Range and value include both ends.
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random _rng = new System.Random();

        /// Reseeds the generator (so a run or a test can be repeated).
        public static void InitState(int seed) { _rng = new System.Random(seed); }

        /// A float in [0, 1], both ends included.
        public static float value => _rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        /// An int in [min, max); min when max == min; in (max, min] when max < min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return minInclusive + (int)(_rng.NextDouble() * ((long)maxExclusive - minInclusive));
            if (maxExclusive < minInclusive) return minInclusive - (int)(_rng.NextDouble() * ((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        /// A float in [min, max], both ends included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;
    }
}
