/*
 * Notification data for a failed task: normal priority, shown as an overlay, with default popup
 * flags combined with any additional flags, carrying the task and a close callback.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class FailedTaskNotificationData : BaseNotificationData
    {
        public override GalsaNia.Quatatia.Modules.Notifications.PopupPriority Priority
        {
            get { return GalsaNia.Quatatia.Modules.Notifications.PopupPriority.PRIORITY_NORMAL; }
        }

        public override WindowMode WindowMode
        {
            get { return WindowMode.ShowOverlay; }
        }

        /// <summary>
        /// This delegate is called when the notification amount decreses.
        /// </summary>
        public NotificationButton.NotificationDelegate OnClose { get; set; }

        public override PopupFlag DefaultPopupsFlags
        {
            // OR-ing keeps the default flags always set while adding whatever AdditionalFlags
            // holds.
            get { return PopupFlag.Default | AdditionalFlags; }
        }

        public ITask Task { get; set; }
    }
}
