namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Reads one element of a manifest.
    /// </summary>
    public interface IGraphLoader
    {
        void Load(IGraphSerializer element);
    }
}
