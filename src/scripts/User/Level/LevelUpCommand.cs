/*
 * Command that moves the user from an old level template to a new one, handling each level in
 * between in turn. For every level it runs the reward actions, publishes a level-up popup, rolls
 * friend gifts if the friends feature is unlocked, and writes a system log entry. After that it
 * sets the new level, tracks the event, publishes LevelUp and plays a sound. AddTransferData sends
 * what was gathered here, so the id and parameter lists are only filled after ExecuteCommand has
 * run.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Payment.Store;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level.Systemlog;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.Level
{
	public class LevelUpCommand : AbstractCommand
	{
		private VOLevelTemplate 	_newLevel;
		private VOLevelTemplate		_oldLevel;
		private IUserLevelProvider 	_levelProvider;
		private IEntryDataProvider 	_entityDataProvider;
		private UserLevel 			_userLevel;

		/// <summary>
		/// Gets one entry per processed level, null where friends are locked, so its indexes line
		/// up with _actionParams.
		/// </summary>
		private List<MongoId>		_selectionIds = new List<MongoId>();
		private VOFriendGiftSelection _selection;
		private List<List<MongoId>> _userProductIds = new List<List<MongoId>>();
		private List<List<Dictionary<string, object>>> _actionParams;

		public LevelUpCommand(UserLevel userLevel, VOLevelTemplate oldLevel, VOLevelTemplate newLevel, IUserLevelProvider levelProvider, IEntryDataProvider entityDataProvider)
		{
			_oldLevel = oldLevel;
			_newLevel = newLevel;
			_levelProvider = levelProvider;
			_entityDataProvider = entityDataProvider;
			_userLevel = userLevel;
			_actionParams = new List<List<Dictionary<string, object>>>();
		}

		public override string CommandName
		{
			get { return "levelUp"; }
		}

		protected override void ExecuteCommand()
		{
			// Old level 3 and new level 5 run levels 4 and 5 in order. If the new level is not
			// above the old one, the body never runs.
			for (int lvl = _oldLevel.Level + 1; lvl <= _newLevel.Level; lvl++)
			{
				var newLvl = _levelProvider.GetLevelTemplateByLevel(lvl);

				GrantLevelRewards(newLvl);
				
				_messageBus.Publish(new ShowPopupMessage(this, 
					typeof(LevelUpNotification), 
					new []{ new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard) },
					new LevelUpNotificationData
					{
						NewLevel = newLvl,
						Title = lvl.ToString(),
						Username = ServiceLocator.Instance.GetService<IUserManager>().User.Username,
					}));

				RollFriendGifts(newLvl);

				_systemlog.AddLog(_entityDataProvider.EntryDataType, new LevelUpEntryData(lvl));
			}

			// The level is stored only after every intermediate level's rewards, popup and gifts
			// are handled.
			_userLevel.SetCurrentLevel(_newLevel);
			MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.LevelUp, _newLevel.Level);

			// The message carries the provider's current level and the old level number.
			_messageBus.Publish(new LevelUp(this, _levelProvider.Level, _oldLevel.Level));
			ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("level_up", null, false, false);
		}

		private void GrantLevelRewards(VOLevelTemplate level)
		{
			var actions = new List<Dictionary<string, object>>();
			// The list is added before any action runs, so a level without actions still adds an
			// empty entry and per-level indexes stay aligned.
			_actionParams.Add (actions);
			if (level.Actions != null)
			{
				// One parameter dictionary is shared by all actions of this level. Each action
				// executes before its params are captured.
				var globalActionsPrams = new Dictionary <GlobalActionParam, object>();
				foreach (var action in level.Actions)
				{
					action.Execute(globalActionsPrams);
					actions.Add(action.GetParams());
				}
			}
		}

		private void RollFriendGifts(VOLevelTemplate level)
		{
			if (ServiceLocator.Instance.GetService<IUnlockManager>().IsFeatureUnlocked(UnlockableFeature.Friends))
			{
				var friendManager = ServiceLocator.Instance.GetService<IFriendsManager>();
				var productIds = friendManager.Gifts.RollFriendGifts(level.Level);

				_selection = new VOFriendGiftSelection
				{
					Id = MongoId.CreateNew(),
					ProductIds = productIds,
					Level = level.Level
				};
				
				friendManager.Gifts.AddNewGiftSelection(_selection);
				_selectionIds.Add(_selection.Id);
			}
			else
			{
				// The null placeholder keeps exactly one selection id per level.
				_selectionIds.Add(null);
			}
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			// Level and XP are read from the provider when the data is sent, not from _newLevel.
			data.Add("level", _levelProvider.Level.Level);
			data.Add("client_xp", _levelProvider.Level.Xp);
			data.Add("gift_selection_ids", _selectionIds);
			data.Add ("action_params", _actionParams);
		}
	}
}
