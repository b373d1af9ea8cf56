namespace GalsaNia.Core.Resources
{
    public interface IResourceManager
    {
        bool IsPreloadDone { get; }

        void AddResourceLoader(string name, IResourceLoader loader);

        void AddResourceTypeHandler(string type, IResourceTypeHandler handler);

        /// <summary>
        /// Starts loading the resource of this name; false when no manifest has defined it.
        /// </summary>
        bool LoadResource(string name);
    }
}
