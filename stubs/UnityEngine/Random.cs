// Stand-in for UnityEngine.Random (Unity engine); Host.Reset seeds it the same way each time.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        // max is excluded; equal bounds give min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }

        internal static void Reset()
        {
            generator = new System.Random(0);
        }
    }
}
