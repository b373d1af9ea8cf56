/*
 * Reads manifest data and registers element loaders by name.
 */
namespace GalsaNia.Core.Resources
{
    public interface IManifestLoader
    {
        void LoadManifest(string data);

        void AddLoader(string elementName, IGraphLoader loader);
    }
}
