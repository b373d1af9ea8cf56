using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A repository of loaded definitions by key.
    /// </summary>
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _entries = new Dictionary<TKey, TValue>();

        public void AddDefinition(TKey key, TValue value)
        {
            _entries[key] = value;
        }

        public bool Contains(TKey key)
        {
            return _entries.ContainsKey(key);
        }

        public bool Contains(TKey key, out TValue value)
        {
            return _entries.TryGetValue(key, out value);
        }

        /// <summary>
        /// The entry of this key, or the default value when there is none.
        /// </summary>
        public TValue GetEntry(TKey key)
        {
            TValue value;
            _entries.TryGetValue(key, out value);
            return value;
        }

        public IEnumerable<TValue> GetEntries()
        {
            return _entries.Values;
        }
    }
}
