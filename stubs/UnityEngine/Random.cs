// Stand-in for the Unity engine: Random, on a System.Random with a fixed seed so that runs repeat
// (InitState seeds it again).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) { _random = new System.Random(seed); }

        /// <summary>An int from min to max, max excluded (min when max &lt;= min).</summary>
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }

        /// <summary>A float from min to max.</summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    }
}
