using System.Collections.Generic;
using UnityEngine;

namespace Alvario.Cache
{
    /// <summary>
    /// Keeps the textures downloaded for the cross promotion by their URL, so each is fetched once.
    /// </summary>
    public class TextureCache : MonoBehaviour
    {
        private readonly Dictionary<string, Texture2D> _entries = new Dictionary<string, Texture2D>();
        private string _cacheName;

        /// <summary>
        /// Opens the cache of that name; a cache of another name is left.
        /// </summary>
        public void LoadCache(string cacheName)
        {
            if (_cacheName != cacheName)
            {
                _entries.Clear();
                _cacheName = cacheName;
            }
        }

        /// <summary>
        /// Drops the entries whose texture is gone (destroyed).
        /// </summary>
        public void CleanUpCache()
        {
            var gone = new List<string>();
            foreach (var entry in _entries)
            {
                if (entry.Value == null)
                {
                    gone.Add(entry.Key);
                }
            }

            foreach (var url in gone)
            {
                _entries.Remove(url);
            }
        }

        public bool TryGetCachedEntity(string url, out Texture2D texture)
        {
            if (!string.IsNullOrEmpty(url) && _entries.TryGetValue(url, out texture) && texture != null)
            {
                return true;
            }

            texture = null;
            return false;
        }

        public void AddToCache(string url, Texture2D texture)
        {
            if (!string.IsNullOrEmpty(url) && texture != null)
            {
                _entries[url] = texture;
            }
        }
    }
}
