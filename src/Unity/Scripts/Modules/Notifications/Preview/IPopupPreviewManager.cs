using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    /// <summary>
    /// Manager that takes care of popup previews
    /// </summary>
    public interface IPopupPreviewManager
    {
        /// <summary>
        /// Registers the preview handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        void RegisterPreviewHandler(IPopupPreviewHandler handler);

        /// <summary>
        /// Gets the previews.
        /// </summary>
        /// <returns>all non expired preview handlers</returns>
        IEnumerable<IPopupPreview> GetPreviews();

        /// <summary>
        /// Updates the previews.
        /// </summary>
        void UpdatePreviews();
    }
}
