using JetBrains.Annotations;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cache;
using UnityEngine;

/// <summary>
/// Awake sets Instance, so with several of these components the last Awake wins.
/// </summary>
[UsedImplicitly]
public class DBCache : MonoBehaviour {
    public bool Autowrite;
    private Coroutine _writingCacheCoroutine;

    public bool CacheEnabled;

    /// <summary>
    /// Created before Awake runs; the inspector's CacheEnabled is copied into it in Awake.
    /// </summary>
    private GenericCache _cacheHandler = new GenericCache(DBCacheConfig.BinaryFormatter);

    private EnsuredService<IMessageBus> _bus = new EnsuredService<IMessageBus>();

    /// <summary>
    ///     A GenericCache class instance.
    /// </summary>
    public GenericCache CacheHandler
    {
        get { return this._cacheHandler; }
    }

    /// <summary>
    ///     Static instance.
    /// </summary>
    public static DBCache Instance { get; private set; }

    /// <summary>
    ///     Get state of the cache.
    /// </summary>
    public bool CacheIsBusy
    {
        // Busy while a write coroutine runs or entries are still queued.
        get { return this._writingCacheCoroutine != null || this.CacheHandler.HasEntriesToWrite(); }
    }

    private void Awake() {
        Instance = this;
        this.CacheHandler.CacheEnabled = this.CacheEnabled;
        this.CacheHandler.OnCacheWriteFinished += this.CacheWritten;
        this._bus.Service.Subscribe<AllInitializedMessage>(this.OnAllInitialized);
    }

    private void OnAllInitialized(AllInitializedMessage obj) {

        if (this.CachingEnabled() && this.Autowrite) {
            this.WriteCache();
        }
    }

    /// <summary>
    /// Only runs when a write finishes normally; ForceWrite clears the handle itself after
    /// stopping.
    /// </summary>
    private void CacheWritten() {
        this._writingCacheCoroutine = null;
    }

    /// <summary>
    ///     Check if the cache is enabled and its version is valid.
    /// </summary>
    public bool CacheValid() {
        return this.CacheHandler.CacheEnabled && this.CacheHandler.CheckVersion();
    }
    public bool CachingEnabled() {
        return this.CacheHandler.CacheEnabled;
    }
    
    /// <summary>
    ///     Start writecache coroutine.
    /// </summary>
    public void WriteCache() {
            // Never starts a second writer, and does nothing when the queue is empty.
            if (this.CacheHandler.HasEntriesToWrite() && this._writingCacheCoroutine == null) {
                this._writingCacheCoroutine = this.StartCoroutine(this.CacheHandler.WriteCacheAsync());
            }
    }

    /// <summary>
    /// Stops a running write and starts writing the cache again.
    /// </summary>
    public void ForceWrite() {
        if (this._writingCacheCoroutine != null)
        {
            // Each entry leaves the queue only after it is written, so the restart resumes with
            // the remaining entries.
            StopCoroutine(this._writingCacheCoroutine);
            this._writingCacheCoroutine = null;
        }
        this.WriteCache();
    }
}
