/*
 * Notification data for redeeming a task: normal priority, overlay window, and only the default
 * popup flags, so no additional flags are merged in, unlike the accept data.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class RedeemTaskNotificationData : BaseNotificationData
    {
        public override PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_NORMAL; }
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
            get { return PopupFlag.Default; }
        }

        public ITask Task { get; set; }

        public override bool Equals(INotificationData other)
        {
            RedeemTaskNotificationData otherData = other as RedeemTaskNotificationData;
            // Equality is by task reference alone, so two redeem notifications for the same task
            // are treated as the same.
            return otherData != null && otherData.Task == Task;
        }
    }
}
