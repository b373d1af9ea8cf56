using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    /// <summary>
    /// Notification view controller for accepting a task via a notification
    /// </summary>
    public class AcceptTaskNotification : AbstractNotification<AcceptTaskNotificationData>
    {
        /// <summary>
        /// reference to notification text
        /// </summary>
        public Text NotificationTitle;

        /// <summary>
        /// reference to view model of the task which is displayed.
        /// </summary>
        public TaskViewModel TaskView;

        private ITask _task;

        protected override void ProcessData(AcceptTaskNotificationData data)
        {
            _task = data.Task;
            _onClose = data.OnClose;
            // The title reference may be left unset; the text is then skipped.
            if (NotificationTitle != null)
            {
                NotificationTitle.text = data.Title;
            }
        }

        protected override void LateInit()
        {
            base.LateInit();
            // Assigned after base.LateInit, and the sound plays each time LateInit runs.
            TaskView.Task = _task;
            // play sound for new task
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("neues_quest");
        }

        /// <summary>
        /// This method is called when the notification is removed from the queue and will be deleted and thus the view model is destroyed.,
        /// </summary>
        public override void OnClosed()
        {
            // Taken into a local before base.OnClosed, so SetTaskRead receives this notification's
            // task even if the base call changes _task.
            ITask task = _task;
            base.OnClosed();
            _serviceLocator.GetService<ITaskManager>().SetTaskRead(task);
        }
    }
}
