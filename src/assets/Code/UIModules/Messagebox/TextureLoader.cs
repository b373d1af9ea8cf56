/*
 * Loads textures by URL. It tries the database cache table "Textures" first and falls back to a
 * web download, whose result is written back to the cache. Callers go through the static Instance,
 * and GetTexture runs the work as a coroutine on that component. The callback receives the
 * texture, or null when the download fails.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Quatatia.Modules.Cache.Scripts;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Resource
{
    public class TextureLoader : MonoBehaviour
    {
        public RawImage TestImage;

        public static TextureLoader Instance { get; private set; }

        public void Awake()
        {
            // Each Awake overwrites Instance, so the loader that woke last wins.
            Instance = this;
        }

        private EnsuredService<IResourceManager> _resources = new EnsuredService<IResourceManager>();
        public void GetTexture(string url, Action<Texture2D> onComplete = null)
        {
            // On a cache hit the coroutine reaches no yield, so onComplete runs before this call
            // returns; downloads call back on a later frame.
            StartCoroutine(StartTextureLoad(url, onComplete));
        }

        protected IEnumerator StartTextureLoad(string url, Action<Texture2D> onComplete)
        {
            Texture2D output = null;
            if (DBCache.Instance.CacheValid())
            {
                bool wasFound;
                var images = DBCache.Instance.CacheHandler.Fetch<SerializedTextureObject>("Textures", out wasFound, url);
                if (wasFound)
                {
                    // Only the first cached entry for the URL is used.
                    var img = images.FirstOrDefault();
                    if (img != null)
                    {
                        output = images.FirstOrDefault().Deserialize();
                    }
                }
            }

            if (output == null)
            {
                // Start a download of the given URL
                using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
                {
                    // Wait for download to complete
                    yield return www.Send();

                    // On an error, output stays null and nothing is cached.
                    if (String.IsNullOrEmpty(www.error))
                    {
                        // Get downloaded texture
                        output = ((DownloadHandlerTexture)www.downloadHandler).texture;

                        // insert to cache
                        if (DBCache.Instance.CachingEnabled() && output != null)
                        {
                            var serialized = new SerializedTextureObject(output);
                            DBCache.Instance.CacheHandler.Insert("Textures", serialized, url);
                            // The cache is written to storage after each inserted texture.
                            DBCache.Instance.WriteCache();
                        }
                    }
                }   
            }

            // Send output back to onComplete
            if (onComplete != null)
            {
                onComplete.Invoke(output);
            }

            if (TestImage != null)
            {
                TestImage.texture = output;
            }
        }

        public Texture2D ObjectFromBytes(byte[] bytes)
        {
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
            var tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            tex.LoadImage(bytes); 
            tex.Apply(false);
            return tex;
        }
    }
}
