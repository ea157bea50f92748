// Stand-in for UnityEngine.Random (one shared System.Random; InitState makes runs repeatable).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        internal static void Seed(int seed)
        {
            InitState(seed);
        }

        // 0..1 inclusive.
        public static float value
        {
            get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); }
        }

        // min inclusive, max inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min inclusive, max exclusive; min when they are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (max > min)
            {
                return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            }
            return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
        }
    }
}
