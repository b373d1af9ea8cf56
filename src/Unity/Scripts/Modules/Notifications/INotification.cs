using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// Popup notification box. Data is set with SetData and buttons with AddButtons, separately
    /// from Open and Close.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Writable link to the PopupManager that handles this notification.
        /// </summary>
        PopupManager Manager { get; set; }

        /// <summary>
        /// Sets the data
        /// </summary>
        /// <param name="data">data</param>
        void SetData(INotificationData data);

        /// <summary>
        /// gets the data
        /// </summary>
        /// <returns>Notification data</returns>
        INotificationData GetData();

        /// <summary>
        /// Closes the notification box
        /// </summary>
        void Close();

        /// <summary>
        /// Opens the notification box.
        /// </summary>
        void Open();

        /// <summary>
        /// Adds the buttons.
        /// </summary>
        /// <param name="buttons">buttons</param>
        void AddButtons(IEnumerable<NotificationButton> buttons);
    }
}
