namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// The game's random numbers: one stream seeded with the user's RandomSeed (TotallyRandomNumbers),
    /// so the server can draw the same numbers; a linear congruential generator.
    /// </summary>
    public static class UpRand
    {
        private const long MULTIPLIER = 1103515245;
        private const long INCREMENT = 12345;
        private const long MODULUS = 0x80000000;

        private static long _state = System.Environment.TickCount & 0x7fffffff;

        public static void Seed(int seed)
        {
            _state = seed & 0x7fffffff;
        }

        /// <summary>
        /// The next number of the stream, from 0 to max - 1 (0 when max is not positive), from the high bits of the
        /// state (the low bits of this generator only cycle: the lowest one alternates).
        /// </summary>
        public static int Get(int max)
        {
            _state = (_state * MULTIPLIER + INCREMENT) % MODULUS;
            if (max <= 0)
            {
                return 0;
            }

            return (int)((_state * max) >> 31);
        }
    }
}
