using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    /// <summary>
    /// Preview for popup notifications
    /// </summary>
    public interface IPopupPreview
    {
        /// <summary>
        /// Gets the unique icon for a preview
        /// </summary>
        /// <value>
        /// The icon
        /// </value>
        string Icon { get; }

        /// <summary>
        /// Gets the config for opening the popup when user clicks on preview (the bookmark)
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        NotificationConfig Config { get; }

        /// <summary>
        /// Gets the delta time (new date when the preview will be shown again.
        /// </summary>
        /// <value>
        /// The delta time.
        /// </value>
        EpochTime DeltaTime { get; }

        /// <summary>
        /// Gets the time icon. If empty the DefaultTimeIcon will be shown.
        /// </summary>
        /// <value>
        /// The time icon.
        /// </value>
        string TimeIcon { get; }

        /// <summary>
        /// Gets the sub icon. It will be shown below the time on the same place.
        /// </summary>
        /// <value>
        /// The sub icon.
        /// </value>
        string SubIcon { get; }

        /// <summary>
        /// Gets a value indicating whether [show effect].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show effect]; otherwise, <c>false</c>.
        /// </value>
        bool ShowEffect { get; }
    }
}
