/*
 * Notification data for offering a task to accept, shown as an overlay with default popup flags
 * plus any additional flags.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class AcceptTaskNotificationData : BaseNotificationData
    {
        public override WindowMode WindowMode
        {
            get { return WindowMode.ShowOverlay; }
        }

        /// <summary>
        /// This delegate is called when the notification amount decreses.
        /// </summary>
        public NotificationButton.NotificationDelegate OnClose { get; set; }

        public ITask Task { get; set; }

        public override PopupFlag DefaultPopupsFlags
        {
            get { return PopupFlag.Default | AdditionalFlags; }
        }

        public override bool Equals(INotificationData other)
        {
            AcceptTaskNotificationData otherData = other as AcceptTaskNotificationData;
            // Two entries count as equal when they refer to the same task instance, regardless of
            // title or callback.
            return otherData != null && otherData.Task == Task;
        }
    }
}
