using System;

namespace Vectrics.Utils
{
    public class RandomGenerator
    {
        private readonly Random _random;

        public RandomGenerator()
        {
            _random = new Random();
        }

        /// <summary>
        /// A uniformly distributed value in [min, max).
        /// </summary>
        public float NextFloat(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
