using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    /// <summary>
    /// A handler for popup previews
    /// </summary>
    public interface IPopupPreviewHandler
    {
        /// <summary>
        /// Gets the previews.
        /// </summary>
        /// <returns>The previews.</returns>
        IEnumerable<IPopupPreview> GetPreviews();
    }
}
