namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// Interface that represents notification data.
    /// </summary>
    public interface INotificationData
    {
        /// <summary>
        /// The title that should be shown in the notification.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// The content that should be shown in the notification.
        /// </summary>
        string Content { get; }

        /// <summary>
        /// The priority of the notification.
        /// </summary>
        PopupPriority Priority { get; }

        /// <summary>
        /// The default popups flags, this can be overridden after constructions of the notificaion.
        /// </summary>
        PopupFlag DefaultPopupsFlags { get; }

        /// <summary>
        /// The window mode - height and width
        /// </summary>
        WindowMode WindowMode { get; }

        /// <summary>
        /// Indicates whether the close button may be used or not.
        /// </summary>
        bool MayUseCloseButton { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="INotificationData" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="INotificationData" /> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="INotificationData" /> is equal to this instance;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool Equals(INotificationData other);
    }
}
