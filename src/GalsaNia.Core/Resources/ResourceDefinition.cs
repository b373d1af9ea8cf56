namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// One resource a manifest lists: where it lies (the loader and the location in it), what it is (the type,
    /// whose handler takes the loaded data) and how far its loading has come.
    /// </summary>
    public class ResourceDefinition
    {
        public string name;
        public string type;
        public string loader;
        public string location;
        public string @base;
        public bool preload;
        public bool isAssetBundle;
        public bool lowMem;
        public IResourceTypeHandler typeHandler;
        public IResourceLoader resourceLoader;
        public ResourceState state = ResourceState.Pending;
    }
}
