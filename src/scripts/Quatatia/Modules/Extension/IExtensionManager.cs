using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Extension
{
    /// <summary>
    /// Takes care of all park extension stuff
    /// </summary>
    public interface IExtensionManager
    {
        /// <summary>
        /// Enables or disables extensions
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets the extension for the given id
        /// </summary>
        /// <param name="extensionId">id of the extension</param>
        /// <returns>Extension model</returns>
        IParkExtension GetExtension(MongoId extensionId);

        /// <summary>
        /// Shows the firework visual effect
        /// </summary>
        /// <param name="extensionId">id of the extension</param>
        IParkExtension ShowFireWork(string extensionId);

        /// <summary>
        /// Get all extensions
        /// </summary>
        /// <returns>All extensions</returns>
        IEnumerable<IParkExtension> GetExtensions();

        /// <summary>
        /// Gets the accessible bounds for the given position
        /// </summary>
        /// <param name="posX">x position</param>
        /// <param name="posY">y position</param>
        /// <returns>The accessible bounds</returns>
        Rectangle2D GetAccessibleBounds(int posX, int posY);

        /// <summary>
        /// Shows the popup for a park extension
        /// </summary>
        /// <param name="extension">The extension</param>
        void ShowParkExtensionPopup(IParkExtension extension);

        /// <summary>
        /// Extends the park by the given extension
        /// </summary>
        /// <param name="extensionId">id of the extension</param>
        void ExtendPark(string extensionId);

        /// <summary>
        /// Checks if the user owns the given extension
        /// </summary>
        /// <param name="extensionId">id of the extension</param>
        /// <returns>True, if the user owns the extension</returns>
        bool HasUserExtension(string extensionId);

        /// <summary>
        /// Checks if the user owns the given extensions
        /// </summary>
        /// <param name="extensionIds">ids of the extensions</param>
        /// <returns>True, if the user owns the extensions</returns>
        bool HasUserExtension(IEnumerable<string> extensionIds);

        /// <summary>
        /// Gets all extensions the user owns
        /// </summary>
        /// <returns>The user extensions</returns>
        IEnumerable<IParkExtension> GetUserExtensions();

        /// <summary>
        /// Checks if the position is acceptable by the position
        /// </summary>
        /// <param name="x">x position</param>
        /// <param name="y">y position</param>
        bool IsPositionUnlocked(int x, int y);

        /// <summary>
        /// Sets the park.
        /// </summary>
        /// <param name="park">The park.</param>
        void SetPark(IPark park);

        /// <summary>
        /// Returns all available extensions from the personal user list.
        /// </summary>
        /// <returns>All available extensions.</returns>
        IEnumerable<string> GetAvailableExtensions();

        /// <summary>
        /// Checks if an extension is available.
        /// </summary>
        /// <param name="extensionId">The extension template id.</param>
        /// <returns>Returns a bool and indicates it the extension is available or not.</returns>
        bool ExtensionAvailable(string extensionId);

        /// <summary>
        /// Makes an extension available.
        /// </summary>
        /// <param name="extensionId">The extension template id.</param>
        void MakeExtensionAvailable(string extensionId);
    }
}
