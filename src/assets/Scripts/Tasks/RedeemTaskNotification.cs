/*
 * Delays the base close of a redeem notification until the task's action effects have played.
 * ProcessData stores the task and close callback and resets the closing flag; LateInit hands the
 * task to the task view, whose action rows Close later walks.
 */
using System.Collections;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    /// <summary>
    /// Notification view controller for redeeming a task via a notification
    /// </summary>
    public class RedeemTaskNotification : AbstractNotification<RedeemTaskNotificationData>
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

        /// <summary>
        /// Set by the first Close so further Close calls during the effect sequence start no second
        /// coroutine; reset for each new data.
        /// </summary>
        private bool _closing;

        protected override void ProcessData(RedeemTaskNotificationData data)
        {
            _task = data.Task;
            _onClose = data.OnClose;
            _closing = false;

            if (NotificationTitle != null)
            {
                NotificationTitle.text = data.Title;
            }
        }

        protected override void LateInit()
        {
            base.LateInit();
            TaskView.Task = _task;
        }

        public override void Close()
        {
            if (!_closing)
            {
                _closing = true;
                StartCoroutine(ShowActionsAndClose());
            }
        }

        private IEnumerator ShowActionsAndClose()
        {
            foreach (ActionViewModel action in TaskView.Actions)
            {
                if (action.Action != null &&
                    action.Action.PlayExecuteEffect(((Vector2) action.transform.position).ScaledToScreen("UI_Ingame")))
                {
                    // Pauses 0.2 s only after an action that reported playing its effect,
                    // staggering the effects; e.g. three played effects give 0.6 s plus the final
                    // 0.25 s.
                    yield return new WaitForSeconds(0.2f);
                }
            }
            yield return new WaitForSeconds(0.25f);
            
            base.Close();
        }
    }
}
