namespace GalsaNia.Core.Service
{
    /// <summary>
    /// The configuration the service locator is set up from; its values are handed to configurable services.
    /// </summary>
    public interface IServiceLocatorConfig : IConfig
    {
    }
}
