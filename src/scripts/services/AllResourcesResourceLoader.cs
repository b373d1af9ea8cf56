/*
 * Loads every asset under a definition's location at once with Resources.LoadAll. It hands the
 * assets to the definition's type handler, runs that handler's enumerator to the end within the
 * same call and marks the definition Loaded. Loading is therefore true only during LoadResource,
 * and Progress jumps from 0 to 100.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

public class AllResourcesResourceLoader : MonoBehaviour, IResourceLoader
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
        _loading = true;
        _progress = 0;

        var objects = Resources.LoadAll(def.location);
        var started = def.typeHandler.Handle(def, objects);
        // Runs the handler to completion in place instead of across frames.
        while (started.MoveNext())
        {
        }

        _progress = 100;
        _loading = false;
        def.state = ResourceState.Loaded;
    }
}
