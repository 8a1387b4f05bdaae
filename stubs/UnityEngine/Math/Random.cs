// Stand-in for Unity's Random (engine host, not rebuilt): static generator backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static int s_seed = System.Environment.TickCount;
        static System.Random s_rng = new System.Random(s_seed);

        public static int seed { get => s_seed; set => InitState(value); }
        public static void InitState(int seed) { s_seed = seed; s_rng = new System.Random(seed); }

        // In [0, 1], both ends included.
        public static float value => (float)s_rng.NextDouble();
        // Float range includes max; int range excludes max and gives min when both are equal.
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min == max ? min : min < max ? s_rng.Next(min, max) : min - s_rng.Next(min - max);

        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
        public static Vector3 onUnitSphere
        {
            get { float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, r = Mathf.Sqrt(1f - z * z); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z); }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
        public static Quaternion rotation =>
            Quaternion.Normalize(new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)));
    }
}
