/*
 * A condition met (progress 1) once the task with the given template id exists and is Redeemed,
 * and 0 otherwise. Init fetches the task manager and subscribes to redeem messages. A redeem of
 * the matching template recomputes progress through RefreshProgress. The task text is empty.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Upgrades;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class TaskFinishedCondition : VOCondition	{

		/// <summary>
		/// The manager is excluded from serialization and fetched in Init, so CalcProgress needs
		/// Init to have run.
		/// </summary>
		[NonSerialized]
		private ITaskManager _taskManager;

	    public TaskFinishedCondition() { }

	    /// <summary>
	    /// The editor fills this id through TaskFieldConverter.
	    /// </summary>
	    [TypeConverter(typeof(TaskFieldConverter))]
	    public string task_template_id { get; set; }
		
		protected override int CalcProgress()
		{
			var task = _taskManager.GetTaskByTemplateId(task_template_id);
			// A task the manager does not know counts as not finished.
			if (task == null)
			{
				return 0;
			}

			// Only the Redeemed state counts; any other state gives 0.
			if (task.State != TaskState.Redeemed)
			{
				return 0;
			}

			return 1;
		}

		protected override void Init()
		{
			_taskManager = ServiceLocator.Instance.GetService<ITaskManager>();

		    Subscribe(_bus.Subscribe<TaskRedeemedMessage>(OnTaskRedeemed));
		}

		private void OnTaskRedeemed(TaskRedeemedMessage msg)
		{
			// Redeems of other templates are ignored.
			if (msg.Task.TaskTemplateId == task_template_id)
			{
				RefreshProgress();
			}
		}

		public override string GetTaskText()
		{
		    return string.Empty;
		}
	}
}
