/*
 * Lists the open conditions of started, followed tasks and keeps that list current from bus
 * messages. Init creates the list provider once, subscribes to five task messages for cleanup with
 * the behavior, and builds the list; four of the handlers simply rebuild it. RefreshList keeps the
 * ordered task sequence in _tasks, which UpdateCondition searches to find each row's task. A
 * fulfilled condition on a followed task plays a delayed particle effect at its row, then rebuilds
 * the list.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
	public class TaskPreviewWidget : ViewModelBehavior
	{
		public ListConfig ConditionList;

		private ListProvider<ICondition, TaskPreviewConditionViewModel> _conditionProvider;
		private ITaskManager _taskManager;
		private IEnumerable<ITask> _tasks;

		protected override void registerServices()
		{
			base.registerServices();
			_taskManager = _serviceLocator.GetService<ITaskManager>();
		}

		protected override void Init()
		{
			base.Init();

			if (_conditionProvider == null)
			{
				_conditionProvider = new ListProvider<ICondition, TaskPreviewConditionViewModel>(ConditionList)
				{
					UpdateDelegate = UpdateCondition
				};
			}

			AddSubscribtionForCleanup(_bus.Subscribe<TasksReceivedMessage>(OnTaskReceived));
			AddSubscribtionForCleanup(_bus.Subscribe<TaskFollowingChangedMessage>(OnFollowToggled));
			AddSubscribtionForCleanup(_bus.Subscribe<TaskConditionFulfilledMessage>(OnTaskConditionFulfilled));
			AddSubscribtionForCleanup(_bus.Subscribe<TaskAcceptedMessage>(OnTaskAccepted));
			AddSubscribtionForCleanup(_bus.Subscribe<TaskFailedMessage>(OnTaskFailed));

			RefreshList();
		}

		private void OnTaskFailed(TaskFailedMessage obj)
		{
			RefreshList();
		}

		private void OnTaskAccepted(TaskAcceptedMessage obj)
		{
			RefreshList();
		}

		private void OnTaskConditionFulfilled(TaskConditionFulfilledMessage msg)
		{
			// Effects play only for followed tasks, whose conditions have rows, and only when the
			// condition is now fulfilled.
			if (msg.Task.Follow && msg.ChangedCondition.Fulfilled)
			{
				// condition has fulfilled! play effect!
				var conditionViewModel =
					_conditionProvider.Components.Where((c) => c.Condition == msg.ChangedCondition).FirstOrDefault();
				if (conditionViewModel != null)
					StartCoroutine(PlayConditionFullfilledEffect(msg.Task, conditionViewModel.gameObject.transform.position,
						conditionViewModel.ProgressButton.ProgressBar.AnimationParams.Duration));
			}
		}

		private void OnFollowToggled(TaskFollowingChangedMessage msg)
		{
			RefreshList();
		}

		private void OnTaskReceived(TasksReceivedMessage msg)
		{
			RefreshList();
		}

		private void RefreshList()
		{
			List<ICondition> open = new List<ICondition>();
			// Reverse then a stable descending sort puts challenges first, each group in reverse
			// manager order; e.g. manager order T1, C1, T2 becomes C1, T2, T1.
			_tasks = _taskManager.GetTasks().Reverse().OrderByDescending((e) => e.TaskType == TaskType.Challenge ? 1 : 0);

			foreach (ITask task in _tasks)
			{
				if (task.State != TaskState.Started || !task.Follow)
				{
					continue;
				}
				// Only unfulfilled conditions are added, in the task's own order, so fulfilled
				// ones drop out of the list.
				open.AddRange(task.Conditions.Where((c) => !c.Fulfilled));
			}
			_conditionProvider.UpdateData(open);
		}

		private void UpdateCondition(TaskPreviewConditionViewModel comp, ICondition data)
		{
			// The row's task is the first in _tasks containing the condition; null data leaves it
			// null, so neither clock nor connection shows.
			ITask task = data == null ? null : _tasks.FirstOrDefault((t) => t.Conditions.Contains(data));
			bool nextConditionOpen = false;

			if (task != null)
			{
				bool found = false;

				// Looks past this row's condition for any later unfulfilled one; if there is one,
				// the row draws its connection to the next row.
				foreach (ICondition condition in task.Conditions)
				{
					if (condition == data)
					{
						found = true;
						continue;
					}
					if (found && !condition.Fulfilled)
					{
						nextConditionOpen = true;
						break;
					}
				}
			}
			comp.SetPreviewData(data, task != null && task.TaskType == TaskType.Challenge, nextConditionOpen);
		}

		private IEnumerator PlayConditionFullfilledEffect(ITask task, Vector3 position, float delay)
		{
			yield return new WaitForSeconds(delay);
			var fulffilledEffect = new ParticleVisualEffect(position, Vector3.zero, "InputModeFinishedEffect", null);
			_bus.Publish(new EffectMessage(this, fulffilledEffect));
			RefreshList();
		}
	}
}
