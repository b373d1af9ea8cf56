/*
 * Owns the player's task instances and the task templates, and turns task events into bus
 * messages, popups and push notifications. Templates arrive through the template request answered
 * in OnGetTasksResponse, and the task list comes from user data. Tasks are only hooked and
 * activated when the first park message arrives, so user data must come before it. Followed task
 * ids are stored in PlayerPrefs as a comma-separated list. After every service has initialized, a
 * coroutine checks once per second for started challenge tasks whose time has run out and fails
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Preview;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Systemlog;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class TaskManager : InitializableService, ITaskManager, ITemplateRequester, IPopupPreviewHandler, IEntryDataProvider
	{
		/// <summary>
		/// PlayerPrefs key for the comma-separated ids of followed tasks.
		/// </summary>
		private const string PLAYERPREFS_FOLLOWED_TASKS = "followed_tasks";

		private VOTaskTemplate[] _taskTemplates;

		private VOTaskTemplate[] _dailyTaskTemplates;

		/// <summary>
		/// Null until user data is received. GetTasks guards against that, but most other members
		/// assume it is set.
		/// </summary>
		private List<Task> _tasks;

		/// <summary>
		/// Set on the first park message and cleared on deinitialization. It stops tasks from being
		/// hooked twice, and it gates redeem popups for non-challenge tasks.
		/// </summary>
		private bool _activated;

		private ICoroutineStarter _coroutineStarter;

		private IEnumerator _expirationRoutine;

		/// <summary>
		/// Reused buffer for each expiration check. Expired tasks are collected first and handled
		/// after the scan, so the query over the task list is not being enumerated while the fail
		/// commands run.
		/// </summary>
		private List<ITask> _toDelete;

		private IPopupPreviewManager _previewManager;

		private ISystemlog _systemlog;

		private ISettingsManager _settings;

		private IDialogueManager _dialogues;

		private IPushNotificationsManager _pnManager;

		public IEnumerable<ITaskTemplate> DailyTasks
		{
			get
			{
				return _dailyTaskTemplates;
			}
		}

		public IEnumerable<ITaskTemplate> TaskTemplates
		{
			get
			{
				return _taskTemplates;
			}
		}

		/// <summary>
		/// The user-data and park subscriptions are made here rather than in InitializeSelf. They
		/// are therefore active before initialization and are not among the subscriptions
		/// registered for cleanup.
		/// </summary>
		public TaskManager(IMessageBus bus, ICoroutineStarter coroutineStarter, IPopupPreviewManager previewManager, ISystemlog systemlog, ISettingsManager settings, IDialogueManager dialogues, IPushNotificationsManager pushNotificationsManager)
			: base(bus)
		{
			_coroutineStarter = coroutineStarter;
			_previewManager = previewManager;
			_systemlog = systemlog;
			_systemlog.RegisterEntryDataProvider(this);
			_settings = settings;
			_dialogues = dialogues;
			_pnManager = pushNotificationsManager;
			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
			_bus.Subscribe<ParkMessage>(OnParkReceived);
			previewManager.RegisterPreviewHandler(this);
			_toDelete = new List<ITask>();
		}

		public IEnumerable<ITask> GetTasks()
		{
			return (_tasks != null) ? _tasks.Cast<ITask>() : Enumerable.Empty<ITask>();
		}

		protected override void InitializeSelf()
		{
			AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnParkSimulation));
			AddSubscribtionForCleanup(_bus.Subscribe<TaskRedeemedMessage>(OnTaskRedeemed));
			AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));
			base.IsInitializedSelf = true;
		}

		private void OnAllInitialized(AllInitializedMessage obj)
		{
			_expirationRoutine = CheckTaskExpiration();
			_coroutineStarter.StartCoroutine(_expirationRoutine);
		}

		/// <summary>
		/// Stops the expiration check and resets _activated, so the next park message activates
		/// tasks again. Then it unhooks and removes every task, iterating over a copy because
		/// RemoveTask changes _tasks.
		/// </summary>
		protected override void DeInitializeSelf()
		{
			_activated = false;
			if (_expirationRoutine != null)
			{
				_coroutineStarter.StopCoroutine(_expirationRoutine);
				_expirationRoutine = null;
			}
			_tasks.ToList().ForEach(delegate(Task t)
			{
				RemoveTask(t);
			});
		}

		/// <summary>
		/// Throws ArgumentException if the id is not among the regular templates. The system log
		/// entry uses the daily template id when the task has one, otherwise the template id.
		/// </summary>
		public ITask AddNewTask(MongoId taskTemplateId, params TaskFlag[] flags)
		{
			ITaskTemplate template = GetTemplate((string)taskTemplateId);
			if (template == null)
			{
				throw new ArgumentException("Could not create new task for template id '" + taskTemplateId + "': Could not find template");
			}
			Task task = CreateTask(template, flags);
			AddTask(task);
			_systemlog.AddLog(EntryDataType, new TaskEntryData(task.DailyTaskTemplateId ?? task.TaskTemplateId, task.State));
			return task;
		}

		/// <summary>
		/// Event handlers are attached before Activate is called. After the task is added, previews
		/// are refreshed so the new offer can appear.
		/// </summary>
		private void AddTask(Task task)
		{
			task.OnProgressed += OnTaskProgressed;
			task.OnConditionFulfilled += OnConditionFulfilled;
			task.OnFinishable += OnTaskCompleted;
			task.Activate();
			_tasks.Add(task);
			_previewManager.UpdatePreviews();
		}

		public void AcceptTask(ITask task)
		{
			new AcceptTaskCommand(task, this).Execute();
			ToggleFollowTask(task, true);
			_previewManager.UpdatePreviews();
		}

		/// <summary>
		/// Unfollowing must happen before removal, because ToggleFollowTask looks the task up in
		/// _tasks. Once the task has been removed, that lookup returns null.
		/// </summary>
		public void DeclineTask(ITask task)
		{
			new DeclineTaskCommand(task, this).Execute();
			ToggleFollowTask(task, false);
			RemoveTask(task);
			_previewManager.UpdatePreviews();
		}

		public void RedeemTask(ITask task)
		{
			RedeemTaskCommand redeemTaskCommand = new RedeemTaskCommand(task, this, this);
			redeemTaskCommand.Execute();
		}

		/// <summary>
		/// Matches by Id, so any ITask with the same id removes the managed instance. An unknown id
		/// is ignored.
		/// </summary>
		public void RemoveTask(ITask task)
		{
			Task managedTask = _tasks.FirstOrDefault((Task ta) => ta.Id == task.Id);
			if (managedTask != null)
			{
				managedTask.OnProgressed -= OnTaskProgressed;
				managedTask.OnConditionFulfilled -= OnConditionFulfilled;
				managedTask.OnFinishable -= OnTaskCompleted;
				_tasks.Remove(managedTask);
			}
		}

		public void CreateLogEntry(ITask task)
		{
		}

		public void ToggleFollowTask(ITask task, bool follow)
		{
			Task task2 = GetTask(task.Id);
			task2.Follow = follow;
			SaveFollowedTasks();
			_bus.Publish(new TaskFollowingChangedMessage(this, task));
		}

		/// <summary>
		/// Only active or started tasks that are followed are saved. For example, a followed
		/// started task A, a followed failed task B and a followed active task C save "idA,idC".
		/// </summary>
		private void SaveFollowedTasks()
		{
			string value = string.Join(",", _tasks.Where((Task t) => (t.State == TaskState.Active || t.State == TaskState.Started) && t.Follow).Select((Task t) => t.Id.Value).ToArray());
			PlayerPrefs.SetString("followed_tasks", value);
		}

		public void SetTaskRead(ITask task)
		{
			new SetTaskReadCommand(task).Execute();
			_previewManager.UpdatePreviews();
		}

		private Task GetTask(MongoId id)
		{
			foreach (Task task in _tasks)
			{
				if (task.Id == id)
				{
					return task;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first match in list order, so if several tasks share a template, later ones
		/// are never found.
		/// </summary>
		public ITask GetTaskByTemplateId(MongoId taskTemplateId)
		{
			foreach (Task task in _tasks)
			{
				if (task.TaskTemplateId == taskTemplateId)
				{
					return task;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds an Active task with a fresh id from the template's fields and the given flags. A
		/// challenge template with a positive TimeSpanMinutes gets an expiration delta in seconds;
		/// for example, 30 minutes passes 1800. If expiry notifications are enabled in settings, a
		/// push notification is scheduled for that time under the task's id. Each condition token
		/// is deserialized separately from its compact JSON text.
		/// </summary>
		private Task CreateTask(ITaskTemplate template, params TaskFlag[] flags)
		{
			Task task = new Task();
			task.Id = MongoId.CreateNew();
			task.TaskTemplateId = template.Id;
			task.Provider = template.Provider;
			task.AcceptInfo = template.AcceptInfo;
			task.RedeemInfo = template.RedeemInfo;
			task.Flags = flags;
			task.State = TaskState.Active;
			task.TaskType = template.TaskType;
			if (task.TaskType == TaskType.Challenge && template.TimeSpanMinutes > 0)
			{
				task.ChallengeExpirationTime = EpochTime.FromDelta(template.TimeSpanMinutes * 60);
				if (_settings.Settings.NotificationTaskExpiredEnabled)
				{
					_pnManager.SendNotification(PushNotificationType.TaskExpired, Loca.Get("push_notification_task_expired_title"), Loca.Get("push_notification_task_expired_content", "taskName", task.Name), task.ChallengeExpirationTime.DateTime, task.Id);
				}
			}
			List<VOCondition> list = new List<VOCondition>();
			foreach (JToken condition in template.Conditions)
			{
				VOCondition item = RemoteServices.Converter.DeserializeObject<VOCondition>(condition.ToString(Formatting.None));
				list.Add(item);
			}
			task.Conditions = list.ToArray();
			return task;
		}

		/// <summary>
		/// Searches only the regular templates, not the daily ones, and returns null when nothing
		/// matches.
		/// </summary>
		public ITaskTemplate GetTemplate(string taskTemplateId)
		{
			VOTaskTemplate[] taskTemplates = _taskTemplates;
			foreach (VOTaskTemplate vOTaskTemplate in taskTemplates)
			{
				if (vOTaskTemplate.Id == taskTemplateId)
				{
					return vOTaskTemplate;
				}
			}
			return null;
		}

		public IEnumerable<ITaskTemplate> GetTemplates()
		{
			return _taskTemplates;
		}

		/// <summary>
		/// Lazily yields a preview for each task that is still Active, meaning offered but not yet
		/// accepted. The icon name is "char_" plus the lowercased provider, with a "_small" suffix
		/// when that variant exists. Only challenge tasks pass their expiration time.
		/// </summary>
		public IEnumerable<IPopupPreview> GetPreviews()
		{
			foreach (ITask task in GetTasks())
			{
				string icon = "char_" + task.Provider.ToString().ToLower();
				if (IconUtils.GetIcon(icon + "_small") != null)
				{
					icon += "_small";
				}
				if (task.State == TaskState.Active)
				{
					NotificationConfig config = CreateAcceptTaskNotification(task);
					yield return new VOPopupPreview(icon, config, (task.TaskType != TaskType.Challenge) ? null : task.ChallengeExpirationTime, autoClose: true);
				}
			}
		}

		/// <summary>
		/// An accept button is always present; a decline button is added only for Generated tasks.
		/// Their callbacks read the task back from the notification data and route it to AcceptTask
		/// or DeclineTask.
		/// </summary>
		public NotificationConfig CreateAcceptTaskNotification(ITask task)
		{
			AcceptTaskNotificationData acceptTaskNotificationData = new AcceptTaskNotificationData();
			acceptTaskNotificationData.Task = task;
			acceptTaskNotificationData.Title = Loca.Get("popup_accept_task_title");
			List<NotificationButton> list = new List<NotificationButton>
			{
				new NotificationButton(Loca.Get("accept_task"), OnTaskAccepted, NotificationButtonType.Positive)
			};
			if (task.Flags.Contains(TaskFlag.Generated))
			{
				list.Add(new NotificationButton(Loca.Get("decline_task"), OnTaskDeclined, NotificationButtonType.Negative));
			}
			return new NotificationConfig(typeof(AcceptTaskNotification), list.ToArray(), acceptTaskNotificationData);
		}

		/// <summary>
		/// A configured redeem dialogue starts first. The task is redeemed in OnClose, when the
		/// popup is closed, not when it is shown.
		/// </summary>
		private void ShowRedeemNotification(ITask task)
		{
			if (task.RedeemInfo.DialogueId != null)
			{
				IDialogueTemplate dialogueById = _dialogues.GetDialogueById(task.RedeemInfo.DialogueId);
				_dialogues.StartDialogue(dialogueById.text);
			}
			RedeemTaskNotificationData redeemTaskNotificationData = new RedeemTaskNotificationData();
			redeemTaskNotificationData.Task = task;
			redeemTaskNotificationData.Title = Loca.Get("popup_finished_task_title");
			redeemTaskNotificationData.OnClose = delegate
			{
				RedeemTask(task);
				_previewManager.UpdatePreviews();
			};
			RedeemTaskNotificationData notificationData = redeemTaskNotificationData;
			NotificationConfig config = new NotificationConfig(typeof(RedeemTaskNotification), new NotificationButton[1]
			{
				new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard)
			}, notificationData);
			_bus.Publish(new ShowPopupMessage(this, config));
		}

		private NotificationConfig GetFailedNotification(ITask task)
		{
			FailedTaskNotificationData failedTaskNotificationData = new FailedTaskNotificationData();
			failedTaskNotificationData.Task = task;
			failedTaskNotificationData.Title = Loca.Get("popup_failed_task_title");
			failedTaskNotificationData.Content = Loca.Get("popup_failed_task_text", "taskname", task.Name);
			FailedTaskNotificationData notificationData = failedTaskNotificationData;
			return new NotificationConfig(typeof(FailedTaskNotification), new NotificationButton[1]
			{
				new NotificationButton(Loca.Get("alert_button_pity"), null, NotificationButtonType.Standard)
			}, notificationData);
		}

		/// <summary>
		/// The cast holds because CreateAcceptTaskNotification stores AcceptTaskNotificationData in
		/// the config.
		/// </summary>
		private void OnTaskAccepted(INotification notification)
		{
			AcceptTaskNotificationData acceptTaskNotificationData = (AcceptTaskNotificationData)notification.GetData();
			AcceptTask(acceptTaskNotificationData.Task);
		}

		private void OnTaskDeclined(INotification notification)
		{
			AcceptTaskNotificationData acceptTaskNotificationData = (AcceptTaskNotificationData)notification.GetData();
			DeclineTask(acceptTaskNotificationData.Task);
		}

		private void OnTaskRedeemed(TaskRedeemedMessage msg)
		{
			_previewManager.UpdatePreviews();
		}

		/// <summary>
		/// Replaces the task list with the received one. If a saved follow list exists, matching
		/// tasks are marked followed, ids with no task are skipped, and nothing is re-saved. On
		/// first run, every started task is followed and the resulting list is saved.
		/// </summary>
		private void OnUserReceived(UserDataReceivedMessage msg)
		{
			_tasks = msg.UserData.Tasks.ToList();
			if (PlayerPrefs.HasKey("followed_tasks"))
			{
				string[] array = PlayerPrefs.GetString("followed_tasks").Split(',');
				foreach (string id in array)
				{
					Task task = GetTask((MongoId)id);
					if (task != null)
					{
						task.Follow = true;
					}
				}
				return;
			}
			foreach (Task task in _tasks)
			{
				if (task.State == TaskState.Started)
				{
					task.Follow = true;
				}
			}
			SaveFollowedTasks();
		}

		/// <summary>
		/// Runs its body only once per activation. It hooks and activates every task, announces
		/// that tasks are available, and refreshes previews. Tasks that can already be fulfilled
		/// are then treated as completed; because _activated is now true, non-challenge tasks also
		/// get their redeem popup.
		/// </summary>
		private void OnParkReceived(ParkMessage obj)
		{
			if (_activated)
			{
				return;
			}
			_tasks.ForEach(delegate(Task t)
			{
				t.OnFinishable += OnTaskCompleted;
				t.Activate();
				t.OnProgressed += OnTaskProgressed;
				t.OnConditionFulfilled += OnConditionFulfilled;
			});
			_activated = true;
			_bus.Publish(new TasksReceivedMessage(this));
			_previewManager.UpdatePreviews();
			foreach (Task task in _tasks)
			{
				if (task.MayFulfill())
				{
					OnTaskCompleted(task);
				}
			}
		}

		/// <summary>
		/// A non-challenge task only shows the redeem popup once tasks are activated. A challenge
		/// task always shows it and cancels its scheduled expiry push notification.
		/// </summary>
		private void OnTaskCompleted(ITask task)
		{
			_bus.Publish(new TaskFinishableMessage(this, task));
			if (task.TaskType != TaskType.Challenge)
			{
				if (_activated)
				{
					ShowRedeemNotification(task);
				}
			}
			else
			{
				ShowRedeemNotification(task);
				_pnManager.CancelNotification(PushNotificationType.TaskExpired, task.Id);
			}
			_previewManager.UpdatePreviews();
		}

		/// <summary>
		/// While progress is below target, a short fading text is shown for 1.5. Reaching the
		/// target shows the checkmark variant for 5 instead.
		/// </summary>
		private void OnTaskProgressed(ITask task, ICondition condition)
		{
			_bus.Publish(new TaskProgressChangedMessage(this, task, condition));
			if (condition.Progress < condition.Target)
			{
				_bus.Publish(new ShowFadingTextMessage(this, condition.GetProgressText(), 1.5f, 0.5f, FadingTextSortLayer.Ingame));
			}
			else
			{
				_bus.Publish(new ShowFadingTextMessage(this, typeof(FadingTextCheckmark), condition.GetProgressText(), 5f, 0.5f, FadingTextSortLayer.Ingame));
			}
		}

		private void OnConditionFulfilled(ITask task, ICondition condition)
		{
			_bus.Publish(new TaskConditionFulfilledMessage(this, task, condition));
		}

		/// <summary>
		/// Reschedules the expiry push notification for the task's existing expiration time, but
		/// only when that setting is enabled.
		/// </summary>
		public void ResetTaskPushNotification(ITask task)
		{
			if (_settings.Settings.NotificationTaskExpiredEnabled)
			{
				_pnManager.SendNotification(PushNotificationType.TaskExpired, Loca.Get("push_notification_task_expired_title"), Loca.Get("push_notification_task_expired_content", "taskName", task.Name), task.ChallengeExpirationTime.DateTime, task.Id);
			}
		}

		/// <summary>
		/// Only started challenge tasks are checked. Offered (Active) ones never expire here. For
		/// each task with no remaining seconds, the failed popup is published before the fail
		/// command runs and previews are refreshed.
		/// </summary>
		private IEnumerator CheckTaskExpiration()
		{
			while (true)
			{
				yield return new WaitForSeconds(1f);
				_toDelete.Clear();
				foreach (ITask task in from t in GetTasks()
					where t.State == TaskState.Started && t.TaskType == TaskType.Challenge
					select t)
				{
					if (task.ChallengeExpirationTime.GetRemainingSeconds() <= 0)
					{
						_toDelete.Add(task);
					}
				}
				foreach (ITask item in _toDelete)
				{
					NotificationConfig failedNotification = GetFailedNotification(item);
					_bus.Publish(new ShowPopupMessage(this, failedNotification));
					TaskFailedCommand taskFailedCommand = new TaskFailedCommand(item, this);
					taskFailedCommand.Execute();
					_previewManager.UpdatePreviews();
				}
			}
		}

		public ITemplateRequest GetRequest()
		{
			return new TemplateRequest<GetTaskDataResponse>(OnGetTasksResponse, "tasks", "getTaskData");
		}

		/// <summary>
		/// Replaces both template arrays. AddNewTask and GetTemplate need this response before they
		/// can find a template.
		/// </summary>
		private void OnGetTasksResponse(GetTaskDataResponse result, bool cached)
		{
			_taskTemplates = result.Templates;
			_dailyTaskTemplates = result.Daily;
		}

		/// <summary>
		/// Daily tasks produced by the backend simulation are hooked and activated, and each one
		/// immediately shows an accept popup.
		/// </summary>
		private void OnParkSimulation(ParkBackendSimulationMessage msg)
		{
			if (msg.Simulation.NewDailyTasks != null)
			{
				msg.Simulation.NewDailyTasks.ForEach(delegate(Task t)
				{
					AddTask(t);
					NotificationConfig config = CreateAcceptTaskNotification(t);
					ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, config));
				});
			}
		}

		/// <summary>
		/// Tag under which task entries are logged by AddNewTask and resolved by the system log.
		/// </summary>
		public string EntryDataType
		{
			get
			{
				return "task";
			}
		}

		/// <summary>
		/// Reads the entry's "id" and "status" fields and parses the status into a TaskState.
		/// </summary>
		public IEntryData GetEntryData(JToken data)
		{
			return new TaskEntryData((MongoId)data["id"].ToString(), EnumConverter<TaskState>.Convert(data["status"].ToString(), true));
		}

		/// <summary>
		/// If the id matches a regular template, the name comes from "task_&lt;id&gt;_name";
		/// otherwise it comes from "daily_task_&lt;id&gt;_name", which covers entries logged with a
		/// daily template id. Active, Started and Failed each have their own text, and every other
		/// state uses the redeemed text.
		/// </summary>
		public string GetEntryDataMessage(IEntry entry)
		{
			TaskEntryData data = entry.GetData<TaskEntryData>();
			VOTaskTemplate vOTaskTemplate = _taskTemplates.FirstOrDefault((VOTaskTemplate t) => t.Id == (string)data.Id);
			string arg = ((vOTaskTemplate == null) ? Loca.Get("daily_task_" + (string)data.Id + "_name") : Loca.Get("task_" + (string)data.Id + "_name"));
			switch (data.State)
			{
			case TaskState.Active:
				return Loca.Get("log_task_active", "task", arg);
			case TaskState.Started:
				return Loca.Get("log_task_started", "task", arg);
			case TaskState.Failed:
				return Loca.Get("log_task_failed", "task", arg);
			default:
				return Loca.Get("log_task_redeemed", "task", arg);
			}
		}
	}
}
