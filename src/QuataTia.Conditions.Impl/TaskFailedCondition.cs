/*
 * Trigger condition that becomes fulfilled when the task created from a given template fails.
 * CalcProgress returns 1 if the task manager holds a task for that template in Failed state, and 0
 * if there is none or it is in any other state. Between recalculations, each TaskFailedMessage for
 * the same template raises Progress by one. Init must run before CalcProgress, because it resolves
 * the task manager.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class TaskFailedCondition : VOCondition
	{
		[TypeConverter(typeof(TaskFieldConverter))]
		public string task_template_id { get; set; }

		/// <summary>
		/// Excluded from serialization. Init resolves it again from the service locator.
		/// </summary>
		[NonSerialized]
		private ITaskManager _taskManager;

		protected override int CalcProgress()
		{
			ITask taskByTemplateId = _taskManager.GetTaskByTemplateId((MongoId)task_template_id);
			if (taskByTemplateId == null)
			{
				return 0;
			}
			if (taskByTemplateId.State != TaskState.Failed)
			{
				return 0;
			}
			return 1;
		}

		protected override void Init()
		{
			_taskManager = ServiceLocator.Instance.GetService<ITaskManager>();
			Subscribe(_bus.Subscribe<TaskFailedMessage>(OnTaskFailed));
		}

		private void OnTaskFailed(TaskFailedMessage msg)
		{
			if (msg.Task.TaskTemplateId == task_template_id)
			{
				base.Progress++;
			}
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}
	}
}
