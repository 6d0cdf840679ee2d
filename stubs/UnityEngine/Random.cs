// Stand-in for UnityEngine's Random (engine not rebuilt): real math, only the members the game calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A seed gives System.Random's sequence, which differs from the one Unity's generator gives
    /// for that seed.
    /// </summary>
    public static class Random
    {
        private static readonly object Gate = new object();
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        public static void InitState(int seed)
        {
            lock (Gate)
            {
                s_Seed = seed;
                s_Rng = new System.Random(seed);
            }
        }

        // Inclusive [0,1] like Unity.
        public static float value
        {
            get { lock (Gate) return s_Rng.Next(0, 16777217) / 16777216f; }
        }

        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            lock (Gate) return s_Rng.Next(minInclusive, maxExclusive);
        }

    }
}
