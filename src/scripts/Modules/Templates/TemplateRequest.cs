/*
 * A typed template request. TryLoadFromCache announces loading and, for a cached method, fills
 * _cachedResult from the cache. ProcessResult then passes either that cached value or the
 * deserialized server token to the result handler. A fresh result is stored in the cache when
 * allowed, and the loading screen is told the method is done.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Templates
{
    public class TemplateRequest<T> : ITemplateRequest where T : class
    {
        private SetTemplate<T> _resultHandler;
        /// <summary>
        /// A non-null value marks a cache hit and makes LoadedFromCache true.
        /// </summary>
        private T _cachedResult;
        private string _service;
        private string _method;
        

        public TemplateRequest(SetTemplate<T> resultHandler, string service, string method)
        {
            _resultHandler = resultHandler;
            _service = service;
            _method = method;
        }

        public string Service
        {
            get { return _service; }
        }

        public string Method
        {
            get { return _method; }
        }

        public bool LoadedFromCache
        {
            get { return _cachedResult != null; }
        }

        public void ProcessResult(JToken result)
        {
            // On a cache hit the result argument is ignored, so TemplateManager passing null is
            // fine.
            if (_cachedResult != null)
                _resultHandler(_cachedResult, true);
            else
            {
                // The token is written as compact JSON and read back through the shared converter.
                // Without a cached value, result must not be null.
                T deserialized = RemoteServices.Converter.DeserializeObject<T>(result.ToString(Formatting.None));
                _resultHandler(deserialized, false);

                // The result is cached only if caching is enabled globally and for this method.
                // TryLoadFromCache checks only the per-method setting.
                if (DBCache.Instance.CachingEnabled() && DBCacheConfig.IsCached(_method))
                {
                    DBCache.Instance.CacheHandler.Insert(_method, deserialized);
                }
            }

            // The loading-screen entry keyed by the method is marked finished (true), pairing with
            // the false sent at start.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateLoadingScreenMessage(_method, this, true));   
        }

        public void TryLoadFromCache()
        {
            // The method is announced to the loading screen as started (false) before any cache
            // lookup.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateLoadingScreenMessage(_method, this, false));
                
            if(DBCacheConfig.IsCached(_method))
                DBCache.Instance.CacheHandler.UseCache<T>((T result, bool useCache) => {
                    _cachedResult = result;
                },  _method);
        }
    }
}
