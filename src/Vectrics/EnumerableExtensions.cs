using System;
using System.Collections.Generic;

namespace Vectrics
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The element with the smallest rating (default when there is none).
        /// </summary>
        public static T Best<T>(this IEnumerable<T> source, Func<T, float> rating)
        {
            T best = default(T);
            float bestRating = float.MaxValue;
            bool found = false;
            foreach (T item in source)
            {
                float value = rating(item);
                if (!found || value < bestRating)
                {
                    best = item;
                    bestRating = value;
                    found = true;
                }
            }
            return best;
        }

        /// <summary>
        /// Runs the (lazy) sequence to its end while holding the lock and gives the snapshot, so that
        /// the caller may use it while others change the source.
        /// </summary>
        public static IEnumerable<T> Lock<T>(this IEnumerable<T> source, object lockObject)
        {
            lock (lockObject)
            {
                return new List<T>(source);
            }
        }
    }
}
