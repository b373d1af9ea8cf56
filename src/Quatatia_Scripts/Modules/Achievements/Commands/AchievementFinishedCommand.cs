/*
 * Completes one achievement level. ExecuteCommand runs every action of the task's current level,
 * passing the template as the achievement parameter, and cleans up that level's conditions. It
 * records each action's and condition's parameters, plays a sound, and publishes the unlock news
 * and, unless the template is GoogleOnly, a reward popup. AddTransferData reports the achievement
 * id, the recorded parameter lists and the level.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Achievements.Notifications;

namespace GalsaNia.Quatatia.Modules.Achievements.Commands
{
	public class AchievementFinishedCommand : AbstractCommand
	{

		AchievementTask _achievementTask;

		/// <summary>
		/// These lists start empty and are filled only by ExecuteCommand.
		/// </summary>
		List<Dictionary<string, object>> _actionParams;

		List<Dictionary<string, object>> _conditionParams;

		ISoundManager _soundManager;

		public AchievementFinishedCommand (AchievementTask task, ISoundManager soundManager)
		{
			_achievementTask = task;
			_actionParams = new List<Dictionary<string, object>> ();
			_conditionParams = new List<Dictionary<string, object>> ();
			_soundManager = soundManager;
		}

		public override string CommandName { get { return "finishUserAchievement"; } }

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("achievement_id", _achievementTask.Template.Id);
			data.Add ("action_params", _actionParams);
			data.Add ("condition_params", _conditionParams);
			// NextAchievementLevel is read at call time; the manager runs this command before
			// advancing the task, so it names the completed level.
			data.Add ("level", _achievementTask.NextAchievementLevel);
		}

		protected override void ExecuteCommand ()
		{
			var globalActionParams = new Dictionary<GlobalActionParam, object> ();

			globalActionParams.Add (GlobalActionParam.Achievement, _achievementTask.Template);

			// Actions exist only for levels from the task's start level onward, and the current
			// level never drops below that start.
			foreach (VOAction action in _achievementTask.Actions[_achievementTask.NextAchievementLevel])
			{

				action.Execute (globalActionParams);
				_actionParams.Add(action.GetParams());
			}

			foreach (VOCondition condition in _achievementTask.ConditionsByLevel [_achievementTask.NextAchievementLevel]) 
			{
				condition.CleanUp();
				_conditionParams.Add(condition.GetParams());
			}

			_soundManager.PlaySound("achievment_erreicht");

			_messageBus.Publish<AchievementLevelNewsMessage> (new AchievementLevelNewsMessage(this, AchievementLevelNewsMessage.NewsType.Unlocked, _achievementTask.Template.GoogleOnly, _achievementTask));


			// GoogleOnly achievements still publish the news message above but show no popup.
			if (!_achievementTask.Template.GoogleOnly) {
				_messageBus.Publish<ShowPopupMessage> (new ShowPopupMessage (this, typeof(AchievementUnlockedNotification), new List<NotificationButton> () {

						new NotificationButton (Loca.Get ("btn_collect_reward"))
					}, new AchievementUnlockedNotificationData () {
						Title = _achievementTask.CurrentLevelTitle,
						Achievement = _achievementTask,
						Level = _achievementTask.NextAchievementLevel
					}));
			}

		}
	}
}
