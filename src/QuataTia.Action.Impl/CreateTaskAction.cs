/*
 * Creates a task instance from the template id set in the editor, keeps it, and adds that
 * instance's id to the parameters sent to the backend.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	[Serializable]
	[Description("Creates a new quest that can be started by the user.")]
	public class CreateTaskAction : VOAction, ITaskAction
	{
		[TypeConverter(typeof(TaskFieldConverter))]
		public string task_template_id { get; set; }

		private ITask _createdTask;

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
			ITaskManager service = ServiceLocator.Instance.GetService<ITaskManager>();
			_createdTask = service.AddNewTask((MongoId)task_template_id);
		}

		protected override void AddParams(Dictionary<string, object> backendParams)
		{
			base.AddParams(backendParams);
			// Relies on Execute having run first: _createdTask is only set there.
			backendParams.Add("instance_id", _createdTask.Id);
		}
	}
}
