/*
 * Loads one ResourceDefinition synchronously from Unity Resources and passes the object to the
 * definition's type handler, updating the definition's state and the exposed progress. Asset
 * bundles are stored as TextAssets, whose bytes are turned into an AssetBundle first.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

public class ResourcesResourceLoader : MonoBehaviour, IResourceLoader
{
    private float _progress;

    private bool _loading;

    public bool Loading
    {
        get { return _loading; }
    }

    public float Progress
    {
        get { return _progress; }
    }

    public void LoadResource(ResourceDefinition def)
    {
        def.state = ResourceState.Loading;
        _loading = true;
        _progress = 0;
        var location = def.location;
        // A "{0}" placeholder in the location is filled with "Android"; for example,
        // "bundles/{0}/ui" becomes "bundles/Android/ui".
        if (location.Contains("{0}"))
        {
            location = string.Format(location, "Android");
        }
        var loadedObject = Resources.Load(location);
        if (def.isAssetBundle)
        {
            var textAsset = loadedObject as TextAsset;
            if (textAsset != null)
            {
                loadedObject = AssetBundle.LoadFromMemory(textAsset.bytes);
                Resources.UnloadAsset(textAsset);
                textAsset = null;
            }
        }
        var coroutine = def.typeHandler.Handle(def, loadedObject);
        while (coroutine.MoveNext()) ;
        _progress = 100;
        _loading = false;
        if (def.isAssetBundle)
        {
            (loadedObject as AssetBundle).Unload(false);
            def.state = ResourceState.Unloaded;
        }
        else
        {
            def.state = ResourceState.Loaded;
        }
    }

}
