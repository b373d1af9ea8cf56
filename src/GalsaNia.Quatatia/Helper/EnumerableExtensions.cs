using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Helper
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence holds at least one of the given items.
        /// </summary>
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> items)
        {
            if (source == null || items == null)
            {
                return false;
            }

            var set = new HashSet<T>(source);
            return items.Any(set.Contains);
        }
    }
}
