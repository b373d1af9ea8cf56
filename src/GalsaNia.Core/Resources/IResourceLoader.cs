namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Loads a resource from one kind of place and hands the data to the definition's type handler.
    /// </summary>
    public interface IResourceLoader
    {
        bool Loading { get; }

        float Progress { get; }

        void LoadResource(ResourceDefinition def);
    }
}
