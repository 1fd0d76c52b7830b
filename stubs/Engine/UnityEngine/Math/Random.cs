// Stand-in for UnityEngine.Random: one seeded generator for the whole game.
namespace UnityEngine
{
    public static class Random
    {
        static int seedValue = System.Environment.TickCount;
        static System.Random generator = new System.Random(seedValue);

        // Setting the seed restarts the sequence, so a run can be repeated.
        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; generator = new System.Random(value); }
        }

        // 0..1, both ends included.
        public static float value { get { return generator.Next(0x1000001) / (float)0x1000000; } }

        // min..max, both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min..max-1; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(generator.NextDouble() * ((long)max - min));
        }
    }
}
