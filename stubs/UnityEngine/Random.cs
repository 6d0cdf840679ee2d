// Stand-in for UnityEngine's Random (engine not rebuilt): real math, only the members the game calls.
using System;

namespace UnityEngine
{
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

        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        private static double Next01()
        {
            lock (Gate) return s_Rng.NextDouble();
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = Next01() * Math.PI * 2.0;
                double r = Math.Sqrt(Next01());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next01() * 2.0 - 1.0;
                double angle = Next01() * Math.PI * 2.0;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }


        // Uniformly distributed unit quaternion.
        public static Quaternion rotation
        {
            get
            {
                double u1 = Next01(), u2 = Next01() * Math.PI * 2.0, u3 = Next01() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

    }
}
