/*
 * Models one template fetch: a service and a method written under the JSON keys service and
 * method, a handler for the JSON result, and a cache load attempt with a flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Templates {
    /// <summary>
    /// A callback that gets a typed result and whether that result came from cache.
    /// </summary>
    public delegate void SetTemplate<T>(T result, bool loadedFromCache);

    public interface ITemplateRequest {
        [JsonProperty("service")]
        string Service { get; }
        [JsonProperty("method")]
        string Method { get; }
        void ProcessResult(JToken result);
        void TryLoadFromCache();
        bool LoadedFromCache { get; }
    }
}
