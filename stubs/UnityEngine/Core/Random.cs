// Stand-in for UnityEngine.Random over System.Random (seeded with 0 at Engine.Reset; InitState reseeds).
namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        internal static void Reset() { s_Random = new System.Random(0); }

        // [0, 1] inclusive, as Unity's.
        public static float value { get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); } }

        // Both ends inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max exclusive; with max < min the result is in (max, min], as Unity's.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + s_Random.NextInt64((long)max - min));
            if (min > max) return (int)(min - s_Random.NextInt64((long)min - max));
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Random.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(s_Random.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }
    }
}
