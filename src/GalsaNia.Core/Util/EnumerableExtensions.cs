using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Util
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items in a random order (a shuffled copy; the source stays as it is).
        /// </summary>
        public static IEnumerable<T> Randomized<T>(this IEnumerable<T> source)
        {
            List<T> items = source.ToList();
            for (int i = items.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = items[i];
                items[i] = items[j];
                items[j] = swap;
            }
            return items;
        }

        /// <summary>
        /// The item as a sequence of one.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}
