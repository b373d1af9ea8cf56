/*
 * Maps base names to providers that hold loaded animation clips and queue callbacks for clips not
 * yet present. A provider asks the repository to load a clip. The repository resolves the name to
 * a bundle through definitions read from the graph, asks the resource manager, and retries refused
 * requests on each timed update. When data arrives, Handle derives the provider name from the
 * resource definition and adds each clip, which fires that clip's waiting callbacks; a
 * load-failure message instead calls all of that provider's waiting callbacks with null. Once
 * accumulated update time passes 30 seconds, clips unused for over 120 seconds are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Services;
using GalsaNia.Unity.AnimationSystem;

public class AnimationRepository : Definitions<string, AnimationResourceProvider>, IResourceTypeHandler, IUpdatable, IGraphLoader {

    private List<AnimationDef> _animationDefs = null;
    /// <summary>
    /// Bundle name to the animation names requested from it; a bundle's entry is removed once
    /// Handle receives it, which stops TimedUpdate retrying that bundle.
    /// </summary>
    private Dictionary<string, HashSet<string>> _requestedBundlesAndAnimations = null;
    private float _deltaTime;
    private IResourceManager _resources;

    /// <summary>
    /// Names whose LoadResource call returned false, kept for retry in TimedUpdate.
    /// </summary>
    private HashSet<string> _resourcesToLoad;

    public AnimationRepository(IResourceManager resources) {
        _resources = resources;
        _animationDefs = new List<AnimationDef>();
        _requestedBundlesAndAnimations = new Dictionary<string, HashSet<string>>();
        _resourcesToLoad = new HashSet<string>();
        ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Subscribe<LoadResourceFailedMessage>(OnLoadFailed);
    }

    /// <summary>
    /// Resolves the provider as Handle does, creating one if absent, and fails every pending
    /// callback of that provider, not just the one for this resource.
    /// </summary>
    void OnLoadFailed(LoadResourceFailedMessage obj) {
        var name = GetProviderNameByResourceDef(obj.ResourceDef);
        AnimationResourceProvider provider = (AnimationResourceProvider)GetAnimationResourceProvider(name);
        provider.LoadResourceFailed();
    }

    public void Load(IGraphSerializer element) {
        foreach(var aAnim in element.GetChildNodes("animation")) {
            _animationDefs.Add(new AnimationDef {
                Name = aAnim.GetAttribute("name", string.Empty),
                Bundle = aAnim.GetAttribute("bundle",string.Empty)});
        }
    }

    /// <summary>
    /// Returns the registered provider or creates and registers one, so each name has a single
    /// provider shared by callers and by Handle.
    /// </summary>
    public IAnimationResourceProvider GetAnimationResourceProvider(string asset) {
        asset = GetAssetName(asset);
        if(Contains(asset)) {
            return GetEntry(asset);
        } else {
            AnimationResourceProvider provider = new AnimationResourceProvider(asset, this);
            AddDefinition(asset, provider);
            return provider;
        }
    }

    public void LoadAnimation(string baseName, string name) {
        // Example: baseName "Hero", name "Run" gives "Hero_Run"; an empty baseName gives "Run". If
        // a definition has that name, its bundle is loaded instead and "Run" is recorded under the
        // bundle.
        string resourceName = baseName + (string.IsNullOrEmpty(baseName) ? string.Empty : "_") + name;
        var animDef = _animationDefs.FirstOrDefault(e => e.Name == resourceName);
        if (animDef != null) {
            resourceName = animDef.Bundle;
            if (!_requestedBundlesAndAnimations.ContainsKey(animDef.Bundle)) {
                _requestedBundlesAndAnimations.Add(animDef.Bundle, new HashSet<string>());
            }
            _requestedBundlesAndAnimations[animDef.Bundle].Add(name);
        }
        if(!_resources.LoadResource(resourceName)) {
            _resourcesToLoad.Add(resourceName);
        } 
    }
    
    private string GetAssetName(string name) {
        return name;
    }

    /// <summary>
    /// Asset bundles yield all their clips; other data must be either an enumerable of clips or a
    /// single clip, and the cast throws for anything else.
    /// </summary>
    public System.Collections.IEnumerator Handle(ResourceDefinition def, object data) {
        var providerName = GetProviderNameByResourceDef(def);
        AnimationResourceProvider provider = (AnimationResourceProvider)GetAnimationResourceProvider(providerName);
        if (def.isAssetBundle) {
            var assetBundle= (data as UnityEngine.AssetBundle);
            if (assetBundle != null) {
                var clips = assetBundle.LoadAllAssets<UnityEngine.AnimationClip>();
                foreach (var aClip in clips) {
                    provider.AddAnimation(aClip);
                }
                _requestedBundlesAndAnimations.Remove(def.name);
            }
        } else {
            var dataEnumerable = data as System.Collections.IEnumerable;
            if (dataEnumerable != null) {
                foreach (UnityEngine.AnimationClip aClip in dataEnumerable) {
                    provider.AddAnimation(aClip);
                }
            } else {
                var animation = (UnityEngine.AnimationClip)data;
                provider.AddAnimation(animation);
            }
        }
        yield return null;
    }

    private string GetProviderNameByResourceDef(ResourceDefinition def) {
        if (def.isAssetBundle) {
            //Constructed as bundleName = baseName_animationName
            if (!string.IsNullOrEmpty(def.@base)) {
                return def.@base;
            } else {
                // Example: "Big_Hero_Run" gives "Big_Hero" because the last underscore is used; a
                // name without an underscore gives index -1 and Substring throws.
                var index = def.name.LastIndexOf("_");
                return def.name.Substring(0, index);
            }
        } else {
            //Loaded directly from a path such as animations/BaseName/AnimationName
            var indexFirst = def.location.IndexOf("/");
            var indexLast = def.location.LastIndexOf("/");
            // Example: "animations/Hero/Run" has slashes at 10 and 15, so Substring(11, 4) returns
            // "Hero".
            return def.location.Substring(indexFirst + 1, indexLast - indexFirst - 1);
        }
    }

    public void SetUpdater(IUpdater updater) {
        updater.AddUpdatable(this);
    }

    public bool TimedUpdate(float dtime) {
        if (_resourcesToLoad.Count > 0) {
            // Iterates a copy because names are removed from the set inside the loop.
            foreach(var aName in _resourcesToLoad.ToArray()) {
                // Retries a name only if it is a bundle still awaiting delivery, or if it is not
                // the bundle of any definition.
                if (_requestedBundlesAndAnimations.ContainsKey(aName) || !_animationDefs.Any(e => e.Bundle == aName)) {
                    if (_resources.LoadResource(aName)) {
                        _resourcesToLoad.Remove(aName);
                    }
                }
            }
        }
        _deltaTime += dtime;
        if (_deltaTime > 30) {
            foreach (var aProvider in GetEntries()) {
                aProvider.UnloadUnusedAnimations();
            }
            _deltaTime = 0;
            UnityEngine.Resources.UnloadUnusedAssets();
        }
        return true;
    }

    public bool OnFixedUpdate(float dtime) {
        return true;
    }
}

public class AnimationResourceProvider : IAnimationResourceProvider {
    private Dictionary<string, AnimationClipData> _loadedAnims = null;
    private Dictionary<string, List<AnimationLoadedCallback>> _waitingForAnim;
    private string _baseName;
    private AnimationRepository _repo;

    public AnimationResourceProvider(string baseName, AnimationRepository repo) {
        _baseName = baseName;
        _repo = repo;
        _loadedAnims = new Dictionary<string, AnimationClipData>();
        _waitingForAnim = new Dictionary<string, List<AnimationLoadedCallback>>();
    }

    public string BaseName {
        get {
            return _baseName;
        }
    }

    /// <summary>
    /// Clears the clip but keeps the entry, so HasAnimation then reports false and the caller must
    /// load it again.
    /// </summary>
    public void UnloadUnusedAnimations() {
        var now = DateTime.Now;
        foreach(var aAnim in _loadedAnims.Values) {
            if ((now - aAnim.LastUsed).TotalSeconds > 120) {
                if (aAnim.Clip != null) {
                    aAnim.Clip = null;
                }
            }
        }
    }

    public void AddAnimation(UnityEngine.AnimationClip clip) {
        // Clips are keyed by clip name, so a reloaded clip replaces the old one and refreshes its
        // last-used time.
        if (!_loadedAnims.ContainsKey(clip.name)) {
            _loadedAnims.Add(clip.name, new AnimationClipData());
        }
        _loadedAnims[clip.name].Clip = clip;
        _loadedAnims[clip.name].LastUsed = System.DateTime.Now;
        if (_waitingForAnim.ContainsKey(clip.name)) {
            foreach (var aCallback in _waitingForAnim[clip.name]) {
                aCallback(clip);
            }
            // The list is emptied, not removed, so callbacks fire once per registration.
            _waitingForAnim[clip.name].Clear();
        }
    }

    public bool HasAnimation(GalsaNia.Unity.AnimationSystem.Config.AutoAnimationAnimConfig animation) {
        return _loadedAnims.ContainsKey(animation.Name) && _loadedAnims[animation.Name].Clip != null;
    }

    public UnityEngine.AnimationClip GetAnimation(GalsaNia.Unity.AnimationSystem.Config.AutoAnimationAnimConfig animation) {
        // Throws if the name was never added and returns null after unloading; callers should
        // check HasAnimation first.
        var data = _loadedAnims[animation.Name];
        data.LastUsed = DateTime.Now;
        return data.Clip;
    }

    /// <summary>
    /// Each call queues its callback and issues a new load request, even when the same name is
    /// already pending.
    /// </summary>
    public void LoadAnimationAsync(GalsaNia.Unity.AnimationSystem.Config.AutoAnimationAnimConfig animation, AnimationLoadedCallback onComplete) {
        if (!_waitingForAnim.ContainsKey(animation.Name)) {
            _waitingForAnim.Add(animation.Name, new List<AnimationLoadedCallback>());
        }
        _waitingForAnim[animation.Name].Add(onComplete);
        _repo.LoadAnimation(_baseName, animation.Name);
    }

    public void LoadResourceFailed() {
        // Every waiting callback for every name gets null, then all lists are emptied.
        foreach(var key in _waitingForAnim.Keys) {
            foreach(var aCallback in _waitingForAnim[key]) {
                aCallback(null);
            }
            _waitingForAnim[key].Clear();
        }
    }
}

/// <summary>
/// Pairs a clip with its last access time; UnloadUnusedAnimations compares that time with now to
/// decide whether to drop the clip.
/// </summary>
public class AnimationClipData {
    public AnimationClipData() {
    }
    public UnityEngine.AnimationClip Clip { get; set; }
    public DateTime LastUsed { get; set; }
}

/// <summary>
/// One definition from the graph, naming an animation and the bundle that contains it.
/// </summary>
public class AnimationDef {
    public AnimationDef() { }
    public string Name { get; set; }
    public string Bundle { get; set; }
}
