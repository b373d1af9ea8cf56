/*
 * Downloads resource definitions from a CDN base URL and runs at most MaxLoading at a time.
 * LoadResource queues an entry, and Update moves queued entries into the running list and starts
 * their coroutines. Plain resources are fetched as raw bytes, while asset bundles wait for the CRC
 * and version list that Load reads from a graph. In both cases the downloaded result is passed to
 * the definition's type handler. Failed requests restart through Start until the retry budget runs
 * out; then a failure message is published and the entry leaves the running list. Progress and
 * LoadingMessage summarise the running entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Scripts;
using GalsaNia.Scripts.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using UnityEngine;
using UnityEngine.Networking;

public class WWWResourceLoader : MonoBehaviour, IResourceLoader, IGraphLoader
{
    /// <summary>
    /// Holds the entries that are currently running. Each entry removes itself when it finishes or
    /// finally fails, which frees a slot for Update to fill.
    /// </summary>
    private readonly List<LoadingResource> _loading = new List<LoadingResource>();
    private readonly Queue<LoadingResource> _enqueued = new Queue<LoadingResource>();
    private string _baseUrl;

    /// <summary>
    /// Filled by Load. Asset bundle downloads wait until this list has at least one entry.
    /// </summary>
    private List<AssetBundleCrcInfo> _bundleCrcs = new List<AssetBundleCrcInfo>();
    private const int MaxLoading = 1;

    public bool Loading { get { return _loading.Any(); } }
    public float Progress
    {
        get
        {
            // When nothing is running, this reports 100. Otherwise it returns the mean of the
            // per-entry percentages; for example, entries at 40 and 80 give 60.
            if (_loading.Count == 0)
                return 100f;
            float progress = 0f;

            for (int i = 0; i<_loading.Count; i++)
            {
                progress += _loading[i].Progress;
            }

            progress /= _loading.Count;

            return progress;
        }
    }

    public string LoadingMessage {
        get {
                // Builds one line per running entry, each ending in a newline.
                return _loading.Aggregate(string.Empty,
                                          (soFar, each) =>
                                              soFar + each.Display + Environment.NewLine);
        }
    }

    public int ProcessCount { get { return _loading.Count; } }

    private class LoadingResource
    {
        private readonly WWWResourceLoader _loader;
        private readonly ResourceDefinition _resourceDefinition;
        private string _url;

        private bool _isAssetBundle;

        private UnityWebRequest _request;
        /// <summary>
        /// The error paths test the count before decrementing it, so 9 gives nine retries after the
        /// first attempt. At -1, Display shows ERROR. Host-resolution failures in Load retry
        /// without using up this budget.
        /// </summary>
        private int _retryCount = 9;

        public LoadingResource(WWWResourceLoader loader, ResourceDefinition resourceDefinition)
        {
            _loader = loader;
            _resourceDefinition = resourceDefinition;
            _isAssetBundle = _resourceDefinition.isAssetBundle;
            _resourceDefinition.state = ResourceState.Loading;
            // The URL is built once here, so every retry reuses it even if the low-memory
            // preference changes in the meantime.
            _url = BuildUrl(_resourceDefinition);
        }

        /// <summary>
        /// Reported as a percentage from 0 to 100. It is 0 before a request exists and after the
        /// request is disposed.
        /// </summary>
        public float Progress { get { return _request != null ? _request.downloadProgress * 100 : 0f; } }
        public string Display {
            get {
                return _resourceDefinition.name + " " + ((_retryCount >= 0) ? Progress.ToString("F2") : "ERROR");
            }
        }

        /// <summary>
        /// Also called again by the coroutines to retry. Each call starts a fresh coroutine on the
        /// loader, which creates a new request.
        /// </summary>
        public void Start()
        {
            _resourceDefinition.state = ResourceState.Loading;
            if (_isAssetBundle)
                _loader.StartCoroutine(LoadAssetBundle());
            else
                _loader.StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            _request = UnityWebRequest.Get(_url);
            // The request is not sent until Unity's cache system reports that it is ready.
            while (!Caching.ready)
                yield return null;
            yield return _request.Send();
            if (!string.IsNullOrEmpty(_request.error))
            {
                var error = _request.error; // save error message before disposing the request
                _request.Dispose();
                _request = null;

                if (error == "Cannot resolve destination host")     // dns flush not public available on ios
                {
                    yield return new WaitForSeconds(.5f);           // so just give it a bit time
                    _resourceDefinition.state = ResourceState.Pending;     // and retry
                    Start();
                }
                else if (_retryCount-- > 0)
                {
                    _resourceDefinition.state = ResourceState.Pending;
                    Start();
                }
                else
                {
                    // Retries are exhausted: the failure is announced, the error is logged, and
                    // the entry is removed so the queue can move on.
                    ServiceLocator.Instance.GetService<IMessageBus>()
                        .Publish(new LoadResourceFailedMessage(this, _resourceDefinition));
                    ServiceLocator.Instance.GetService<ErrorLogger>().LogAssetLoadingError(_resourceDefinition.name, error);
                    _loader._loading.Remove(this);
                }
                yield break; // cancel the coroutine to avoid HandleResult being called on a handler that already started its own loading
            }
            else
            {
                // The type handler's steps are yielded from inside this coroutine, so handling can
                // span several frames before the cleanup below runs.
                foreach (var each in HandleResult(_request.downloadHandler.data))
                    yield return each;
            }

            // Removing the entry frees its slot, and the next Update starts the next queued entry.
            // Plain resources end in the Handling state; bundles end in Loaded.
            _loader._loading.Remove(this);
            _request.Dispose();
            _request = null;
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateLoadingScreenMessage("resource_" + _resourceDefinition.name, this, true));
            _resourceDefinition.state = ResourceState.Handling;

            yield return null;
        }
        private IEnumerator LoadAssetBundle()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateLoadingScreenMessage("resource_" + _resourceDefinition.name, this, false));
            // Stays here until Load has added at least one CRC entry.
            while (!_loader.CrcsLoaded)
                yield return null;
            // The CRC entry is looked up by the file name after the last '/'; for example,
            // "bundles/Android/animals" gives "animals". If no entry matches, FirstOrDefault
            // returns the default struct, with a null name and both numbers zero.
            AssetBundleCrcInfo info = _loader.GetCrcInfo(_url.Substring(_url.LastIndexOf("/", StringComparison.Ordinal) + 1));
            // Version and CRC are passed to Unity, which uses them for its bundle cache and to
            // check the downloaded data.
            _request = UnityWebRequest.GetAssetBundle(_url, info.Version, info.Crc);
            while (!Caching.ready)
                yield return null;
            yield return _request.Send();

            if (!string.IsNullOrEmpty(_request.error))
            {
                var error = _request.error;
                _request.Dispose();
                _request = null;

                if (_retryCount-- > 0)
                {
                    _resourceDefinition.state = ResourceState.Pending;
                    Start();
                }
                else
                {
                    ServiceLocator.Instance.GetService<IMessageBus>()
                        .Publish(new LoadResourceFailedMessage(this, _resourceDefinition));
                    ServiceLocator.Instance.GetService<ErrorLogger>().LogAssetLoadingError(_resourceDefinition.name, error);
                    _loader._loading.Remove(this);
                }
                yield break; // cancel the coroutine to avoid HandleResult being called on a handler that already started its own loading
            }
            else
            {
                foreach (var each in HandleResult(((DownloadHandlerAssetBundle)_request.downloadHandler).assetBundle))
                    yield return each;
            }

            // After handling, the bundle is unloaded with false. This frees the bundle's data but
            // keeps the objects already loaded from it.
            _loader._loading.Remove(this);
            ((DownloadHandlerAssetBundle)_request.downloadHandler).assetBundle.Unload(false);
            _request.Dispose();
            _request = null;
            _resourceDefinition.state = ResourceState.Loaded;
            yield return null;
        }

        private IEnumerable HandleResult(object data)
        {
            // Marks this resource's loading-screen entry as done and moves the state to Handling
            // before the handler's first step runs.
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new UpdateLoadingScreenMessage("resource_" + _resourceDefinition.name, this, true));
            _resourceDefinition.state = ResourceState.Handling;
            var handler = _resourceDefinition.typeHandler.Handle(_resourceDefinition, data);
            while (handler.MoveNext())
                yield return handler.Current;
            yield return null;
        }

        private string BuildUrl(ResourceDefinition definition)
        {
            string path = definition.location;
            // Asset bundle paths, and any path containing "{0}", get the platform folder inserted.
            // For example, "bundles/{0}/animals" becomes "bundles/Android/animals".
            if (definition.isAssetBundle || path.Contains("{0}"))
                path = string.Format(path, "Android");

            // The low-memory flag is stored as a string preference and read with bool.Parse. Only
            // definitions marked lowMem get the suffix.
            bool lowMemoryMode = PlayerPrefs.HasKey("low_memory_active") && bool.Parse(PlayerPrefs.GetString("low_memory_active"));
            string lowMemWildPath = (lowMemoryMode && definition.lowMem) ? ".low_memory.low_memory" : string.Empty;

            return Path.Combine(_loader._baseUrl, path + lowMemWildPath);
        }
    }

    /// <summary>
    /// The CRC list counts as loaded as soon as any entry exists.
    /// </summary>
    public bool CrcsLoaded { get { return _bundleCrcs.Count > 0; } }
    public AssetBundleCrcInfo GetCrcInfo(string name) { return _bundleCrcs.FirstOrDefault(e => e.Name == name); }

    /// <summary>
    /// The entry is queued rather than started. Update starts it once a slot is free.
    /// </summary>
    public void LoadResource(ResourceDefinition def)
    {
        def.state = ResourceState.Loading;
        LoadingResource res = new LoadingResource(this, def);
        _enqueued.Enqueue(res);
    }

    public void Configure(IConfig config)
    {
        // Must run before LoadResource, because each entry's constructor builds its URL from
        // _baseUrl.
        _baseUrl = config.GetValue("cdn/baseurl");
    }

    public void Update()
    {
        // Fills free slots in queue order. Each entry is started right after it is added, so it is
        // already in _loading while its coroutine runs.
        while (_loading.Count < MaxLoading && _enqueued.Count > 0)
        {
            _loading.Add(_enqueued.Dequeue());
            _loading[_loading.Count - 1].Start();
        }
    }

    public void Load(IGraphSerializer element)
    {
        // Reads name, crc and version from each assetBundle node. A missing crc or version falls
        // back to an empty string, which uint.Parse rejects with an exception.
        foreach (var child in element.GetChildNodes("assetBundle"))
        {
            _bundleCrcs.Add(new AssetBundleCrcInfo()
            {
                Name = child.GetAttribute("name", string.Empty),
                Crc = uint.Parse(child.GetAttribute("crc", string.Empty)),
                Version = uint.Parse(child.GetAttribute("version", string.Empty))
            });
        }
    }

    /// <summary>
    /// The CRC and cache version that Unity needs to request one named asset bundle.
    /// </summary>
    public struct AssetBundleCrcInfo
    {
        public string Name;
        public uint Crc;
        public uint Version;
    }
}
