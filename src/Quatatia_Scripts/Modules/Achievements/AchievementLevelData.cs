/*
 * Builds and tracks the player's achievement tasks. The manager gets achievement templates through
 * its template request and the user's saved progress through UserDataReceivedMessage. When
 * AllInitializedMessage arrives, it creates one AchievementTask per template, starting each at the
 * level after the saved one, and announces this with AchievementsInitializedMessage. When a task
 * reports that its current level is complete, the manager runs AchievementFinishedCommand and then
 * advances the task. AchievementLevelData only pairs a task with a level number.
 */
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using System;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Achievements.Commands;
using GalsaNia.Quatatia.Modules.Triggers;

using System.Linq;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Achievements.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementLevelData
    {
        public int Level;
        public AchievementTask Achievement;
        
        public AchievementLevelData(AchievementTask achievement, int level)
        {
            Achievement = achievement;
            Level = level;
        }
    }

    public class AchievementManager : InitializableService, IAchievementManager, ITemplateRequester
    {
		private List<VOUserAchievementProgress> _userAchievementProgress;

        private List<VOAchievement> _achievementTemplates;
		private List<AchievementTask> _activeAchievements;
		private IUserManager _userManager;
		private ISoundManager _soundManager;

		/// <summary>
		/// Makes InitAchievementTasks build the task list once, even if AllInitializedMessage
		/// arrives again; DeInitializeSelf resets it.
		/// </summary>
		bool _activated = false;

		public AchievementManager(IMessageBus bus, IUserManager userManager, ISoundManager soundManager) : base (bus)
		{
			_userManager = userManager;
			_activeAchievements = new List<AchievementTask>();
			_soundManager = soundManager;

			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
			_bus.Subscribe<AllInitializedMessage> (OnAppLoaded);
		}

        public List<VOAchievement> AchievementTemplates{
            get{
                return _achievementTemplates;
            }
        }

        public override int PriorityNum
        {
            get { return 8; }
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        /// <summary>
        /// Requires _achievementTemplates and _userAchievementProgress to be set already, because
        /// both are iterated without null checks.
        /// </summary>
        void InitAchievementTasks()
        {
            foreach (var template in _achievementTemplates)
            {
                var matchUserDataQuery =
                    from data in _userAchievementProgress
                    where data.Id.Value == template.Id.Value
                    select data;

                // The LINQ query itself is never null; FirstOrDefault returning null is what means
                // the user has no record for this template, which gives a fresh task at level 0.
                if (matchUserDataQuery == null || matchUserDataQuery.FirstOrDefault() == null)
                {
                    var newAchievementTask = new AchievementTask(template);
                    
                    newAchievementTask.OnProgressed +=OnAchievementProgressed;
                    _activeAchievements.Add(newAchievementTask);
                    
                    newAchievementTask.Activate();
                }
                else
                {
                    var userData = matchUserDataQuery.FirstOrDefault();
                    // The saved Level is the last completed level. With three levels (0..2), a
                    // saved Level of 1 gives Length 3 > 2, so the task starts at level 2. A saved
                    // Level of 2 gives 3 > 3, which is false, so the task stays at level 2, is
                    // marked Fulfilled and is never activated or subscribed.
                    var hasNextLevel = template.AchievementLevels.Length > userData.Level + 1;
                    var template_next_level = !hasNextLevel ? null : template.AchievementLevels[userData.Level + 1];

                    AchievementTask achievementTask;

                    if (template_next_level != null) {
                        achievementTask =  new AchievementTask (template, userData.Level + 1);
                        achievementTask.OnProgressed += OnAchievementProgressed; 
                        achievementTask.Activate ();
                    } else {
                        achievementTask = new AchievementTask (template, userData.Level);
                        achievementTask.Fulfilled = true;
                    }

                    _activeAchievements.Add (achievementTask);
                }
            }

            // Published only after every template has its task, so listeners see the complete
            // list.
            _bus.Publish(new AchievementsInitializedMessage(this));
        }

        /// <summary>
        /// The command reads NextAchievementLevel, so it must run before Progress increments it;
        /// otherwise the actions and conditions of the following level would be used. Progress can
        /// raise OnProgressed again synchronously when the next level is already complete, which
        /// re-enters this handler.
        /// </summary>
        void OnAchievementProgressed(AchievementTask achievement, ICondition condition)
        {
			AchievementFinishedCommand achievementFinished
			= new AchievementFinishedCommand(achievement, _soundManager);
			achievementFinished.Execute();

            bool hasNext = achievement.Progress();

			if (!hasNext) {
				achievement.Fulfilled = true;
			}
        }

        protected override void DeInitializeSelf()
        {
            foreach (var activeObjective in _activeAchievements)
            {
                activeObjective.OnProgressed -= OnAchievementProgressed;
                activeObjective.Deactivate();
            }
            _activeAchievements.Clear();
            
            // Cleared so that the next AllInitializedMessage rebuilds the tasks from the current
            // templates and progress.
            _activated = false;
        }

        private void OnAppLoaded(AllInitializedMessage msg)
        {
            if (_activated)
                return;
            
            InitAchievementTasks();

            _activated = true;
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
			// A missing progress list becomes an empty one, so every template then starts at level
			// 0.
			_userAchievementProgress = msg.UserData.AchievementProgress == null
                ? new List<VOUserAchievementProgress>() : msg.UserData.AchievementProgress.ToList();
        }

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<GetAchievementsResponse>(OnGetAchievementsResult, "achievements", "getAchievements");
        }

        private void OnGetAchievementsResult(GetAchievementsResponse result, bool cached)
        {
            _achievementTemplates = result.Achievements;
        }

		/// <summary>
		/// Returns every saved progress record cast to the interface, whatever level it reached.
		/// </summary>
		public List<IUserAchievementProgress> GetFinishedAchievements()
		{
			return _userAchievementProgress.Cast<IUserAchievementProgress> ().ToList ();
		}

		/// <summary>
		/// Includes tasks already marked Fulfilled as well as tasks still in progress.
		/// </summary>
		public List<AchievementTask> GetActiveAchievements(AchievementCategory category)
		{
			return _activeAchievements.Where (each => each.Template.Category == category).ToList();
		}


        /// <summary>
        /// First throws InvalidOperationException when no entry matches.
        /// </summary>
        IAchievement GetAchievement(string id)
        {
            return _achievementTemplates.First(a => a.Id == id);
        }

		IUserAchievementProgress GetUserAchievementProgress(string id)
		{
			return _userAchievementProgress.First (a => a.Id == id);
		}

		/// <summary>
		/// Returns the manager's own list rather than a copy, so changes made by callers affect the
		/// manager.
		/// </summary>
		public List<AchievementTask> AllActiveAchievements
		{
			get{ return _activeAchievements; }
		}
	}
}
