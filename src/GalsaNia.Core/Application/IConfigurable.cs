using GalsaNia.Core.Service;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// A service that reads its settings from the configuration when the locator activates it.
    /// </summary>
    public interface IConfigurable
    {
        /// <summary>
        /// config holds the locator settings the service reads when activated.
        /// </summary>
        void Configure(IConfig config);
    }
}
