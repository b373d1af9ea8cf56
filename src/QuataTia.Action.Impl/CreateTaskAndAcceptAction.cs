/*
 * Creates a task from the configured template and accepts it in the same step, instead of leaving
 * it as an open offer. Execute gets the task manager and creates the task. If the task's accept
 * info names a dialogue, it starts that dialogue. It then shows an accept popup, accepts the task
 * and marks it read. AddParams reports the new instance id to the backend, so it depends on
 * Execute having run before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	[Serializable]
	[Description("Creates a new quest and accepts it right away.")]
	public class CreateTaskAndAcceptAction : VOAction, ITaskAction
	{
		[TypeConverter(typeof(TaskFieldConverter))]
		public string task_template_id { get; set; }

		private ITask _createdTask;

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
			ITaskManager taskManager = ServiceLocator.Instance.GetService<ITaskManager>();
			_createdTask = taskManager.AddNewTask((MongoId)task_template_id);
			// Tasks with no accept dialogue skip straight to the popup.
			if (_createdTask.AcceptInfo.DialogueId != null)
			{
				IDialogueManager dialogueManager = ServiceLocator.Instance.GetService<IDialogueManager>();
				IDialogueTemplate dialogueById = dialogueManager.GetDialogueById(_createdTask.AcceptInfo.DialogueId);
				dialogueManager.StartDialogue(dialogueById.text);
			}
			// The popup is informational only: its buttons carry no callbacks, and acceptance
			// happens in the next line regardless of which button is pressed.
			ShowPopup();
			taskManager.AcceptTask(_createdTask);
			taskManager.SetTaskRead(_createdTask);
		}

		private void ShowPopup()
		{
			AcceptTaskNotificationData acceptTaskNotificationData = new AcceptTaskNotificationData();
			acceptTaskNotificationData.Task = _createdTask;
			acceptTaskNotificationData.Title = GalsaNia.Quatatia.Services.Loca.Get("popup_accept_task_title");
			List<NotificationButton> list = new List<NotificationButton>();
			// Only tasks created with the Generated flag get the extra decline-labelled button.
			// Other tasks show OK alone.
			if (_createdTask.Flags.Contains(TaskFlag.Generated))
			{
				list.Add(new NotificationButton(GalsaNia.Quatatia.Services.Loca.Get("decline_task"), null, NotificationButtonType.Standard));
			}
			list.Add(new NotificationButton(GalsaNia.Quatatia.Services.Loca.Get("alert_button_ok"), null, NotificationButtonType.Positive));
			NotificationConfig config = new NotificationConfig(typeof(AcceptTaskNotification), list.ToArray(), acceptTaskNotificationData);
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, config));
		}

		protected override void AddParams(Dictionary<string, object> backendParams)
		{
			base.AddParams(backendParams);
			backendParams.Add("instance_id", _createdTask.Id);
		}
	}
}
