using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    /// <summary>
    /// Notification view controller for a failed task
    /// </summary>
    public class FailedTaskNotification : AbstractNotification<FailedTaskNotificationData>
    {
        /// <summary>
        /// reference to notification text
        /// </summary>
        public Text NotificationTitle;
        public Text Text;

        /// <summary>
        /// reference to view model of the task which is displayed.
        /// </summary>
        public TaskViewModel TaskView;

        private ITask _task;

        protected override void ProcessData(FailedTaskNotificationData data)
        {
            _task = data.Task;
            _onClose = data.OnClose;
        }

        protected override void LateInit()
        {
            base.LateInit();
            // The task view gets the task stored by ProcessData.
            TaskView.Task = _task;

            // Title and content are read from _data here, after base.LateInit, not in ProcessData.
            // Either text reference may be unset.
            if (NotificationTitle != null)
            {
                NotificationTitle.text = _data.Title;
            }

            if (Text != null)
            {
                Text.text = _data.Content;
            }
        }
    }
}
