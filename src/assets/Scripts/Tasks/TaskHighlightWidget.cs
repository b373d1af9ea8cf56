/*
 * Keeps a badge count and an effect object in step with the number of finishable tasks. Init
 * subscribes to redeemed, finishable and received task messages, each of which triggers a recount,
 * and counts once immediately.
 */
using System.Linq;
using GalsaNia.Scripts.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
    public class TaskHighlightWidget : ViewModelBehavior
    {
        public BadgeNumber FinishedQuestIndicator;
        public GameObject Effect;

        private ITaskManager _taskManager;

        protected override void registerServices()
        {
            base.registerServices();
            _taskManager = _serviceLocator.GetService<ITaskManager>();
        }

        protected override void Init()
        {
            base.Init();
            AddSubscribtionForCleanup(_bus.Subscribe<TaskRedeemedMessage>(OnTaskRedeemed));
            AddSubscribtionForCleanup(_bus.Subscribe<TaskFinishableMessage>(OnTaskFinishable));
            AddSubscribtionForCleanup(_bus.Subscribe<TasksReceivedMessage>(OnTasksReceived));
            RefreshCounter();
        }

        private void OnTasksReceived(TasksReceivedMessage msg)
        {
            RefreshCounter();
        }

        private void OnTaskFinishable(TaskFinishableMessage msg)
        {
            RefreshCounter();
        }

        private void OnTaskRedeemed(TaskRedeemedMessage msg)
        {
            RefreshCounter();
        }

        protected void RefreshCounter()
        {
            // Counts only started tasks of plain Task type, not challenges, whose MayFulfill
            // returns true; e.g. two such tasks give a count of 2 and turn the effect on.
            int finishableTasks = _taskManager.GetTasks().Count(t => (t.State == TaskState.Started && t.TaskType == TaskType.Task) && t.MayFulfill());
            bool tasksFinished = finishableTasks > 0;

            if (Effect != null)
            {
                Effect.gameObject.SetActive(tasksFinished);
            }

            // Both outputs are optional; a missing reference is skipped while the other is still
            // updated.
            if (FinishedQuestIndicator != null)
            {
                FinishedQuestIndicator.SetActive(tasksFinished);
                FinishedQuestIndicator.Count = finishableTasks;
            }
        }
    }
}
