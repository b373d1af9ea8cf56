using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Pins
{
    /// <summary>
    /// Interface for generic icon providers which can be used for pins and streamers
    /// </summary>
    public interface IIconProvider
    {
        /// <summary>
        /// Returns all icons that can by used by this provider
        /// </summary>
        IEnumerable<string> GetIcons();
    }
}
