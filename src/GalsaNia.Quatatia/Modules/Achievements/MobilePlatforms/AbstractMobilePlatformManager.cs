/*
 * Connects the game's own achievement tasks to the device's social platform through Unity's Social
 * API. InitializeSelf runs Init once the user's level allows it, then authenticates. A successful
 * login runs the OnAuthenticationSucess hook and GetAchievements, which collects active tasks and
 * finished templates that carry a GoogleId. It then lets the subclass push local progress in
 * SyncPlatformProgress and subscribes to each task's progress events. Each progress event sends a
 * ProgressMobilePlatformAchievementCommand, and the platform is only updated in
 * ProgressResponseReceived after the server reports success.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms
{
    public abstract class AbstractMobilePlatformManager : GalsaNia.Core.Application.InitializableService, IMobilePlatformManager
    {
        /// <summary>
        /// Static, so these flags are shared by every manager instance and survive
        /// DeInitializeSelf. Once _init is set, a later InitializeSelf skips Init.
        /// </summary>
        protected static bool _auth;
        protected static bool _init;

        protected IAchievementManager _achievementManager;

        /// <summary>
        /// Active tasks whose template has a non-empty GoogleId; stays null until GetAchievements
        /// first runs.
        /// </summary>
        protected List<AchievementTask> _activeAchievementTasks;

        /// <summary>
        /// Templates of finished achievements that have a GoogleId, used by subclasses to unlock
        /// them on the platform.
        /// </summary>
        protected List<VOAchievement> _finishedAchievements;

        public AbstractMobilePlatformManager(IMessageBus messageBus, IAchievementManager achievementManager) : base(messageBus)
        {
            _achievementManager = achievementManager;
        }

        public override int PriorityNum
        {
            get
            {
                return 15;
            }
        }

        /// <summary>
        /// Forces Authentification if the User is not authentificated yet.
        /// </summary>
        public virtual void ForceAuthenticate()
        {
            // Does nothing before Init has succeeded or once the user is authenticated, so opening
            // the UI repeatedly does not restart the login.
            if (_init && !_auth)
            {
                Authenticate();
            }
        }

        public virtual void ShowAchievementsUI()
        {
            ForceAuthenticate();

            // Runs as soon as Authenticate returns, not from inside its result callback.
            Social.ShowAchievementsUI();
        }

        protected virtual void Authenticate()
        {
            try
            {
                Social.localUser.Authenticate((bool success) =>
                {

                    // A failed login leaves _auth false, so a later ForceAuthenticate tries again.
                    _auth = success;

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("[Mobile Platform] Auth success: " + success);
                    }

                    if (success)
                    {
                        OnAuthenticationSucess();
                        // Only a successful login gathers achievements; the hook runs first so a
                        // subclass can configure the platform before syncing starts.
                        GetAchievements();
                    }
                });
            }
            catch (Exception)
            {
                // If the Social call throws, the editor counts as authenticated so the sync still
                // runs there; on a device the flag stays false and nothing is collected.
                _auth = Application.isEditor;
                if(_auth)
                {
                  GetAchievements();
                }
            }
        }

        protected virtual void OnAuthenticationSucess() { }

        /// <summary>
        /// Retreives the users Achievements and collects them in a list.
        /// </summary>
        protected void GetAchievements()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("[Mobile Platform] Get Achievements");
            }

            // Rebuilt on each call; tasks whose template has no GoogleId are left out of both
            // syncing and progress subscriptions.
            _activeAchievementTasks = _achievementManager.AllActiveAchievements
                                                         .Where(a => !string.IsNullOrEmpty(a.Template.GoogleId))
                                                         .ToList();

            _finishedAchievements = new List<VOAchievement>();

            foreach(var finished in _achievementManager.GetFinishedAchievements())
            {
                // First() throws InvalidOperationException when no template has the finished
                // achievement's Id.
                VOAchievement achievement = _achievementManager.AchievementTemplates
                                                               .Where( a => a.Id.Equals(finished.Id))
                                                               .First();

				if (!string.IsNullOrEmpty (achievement.GoogleId))
                {
					_finishedAchievements.Add (achievement);
				}
            }

			if (Debug.isDebugBuild) 
			{
				Debug.Log ("[Mobile Platform] Found " + _activeAchievementTasks.Count + " Active Achievements flagged for Google Play");
				Debug.Log ("[Mobile Platform] Found " + _finishedAchievements.Count + " Finished Achievements flagged for Google Play");
			}

            // Sync runs before subscribing, so the platform is brought up to local progress before
            // live progress events are forwarded.
            SyncPlatformProgress();
            SubscribeActiveTasks();
        }

        protected abstract void SyncPlatformProgress();


        #region Subscriptions

        private void SubscribeActiveTasks()
        {
            foreach (AchievementTask task in _activeAchievementTasks)
            {
                task.OnConditionProgressChange += OnAchievementProgress;
            }
        }

        private void UnsubscribeActiveTasks()
        {
            foreach (AchievementTask task in _activeAchievementTasks)
            {
                task.OnConditionProgressChange -= OnAchievementProgress;
            }
        }

		/// <summary>
		/// The null check covers the case where authentication never reached GetAchievements; the
		/// static flags are left as they are.
		/// </summary>
		protected override void DeInitializeSelf ()
		{
			if (_activeAchievementTasks != null)
			{
				UnsubscribeActiveTasks ();
				_activeAchievementTasks.Clear ();
			}
		}

        #endregion

        #region Progress/Unlocking

        public abstract void ProgressResponseReceived(AchievementTask task);

        /// <summary>
        /// Every condition progress change on a subscribed task sends one server command; the
        /// platform update itself waits for that command's success result.
        /// </summary>
        public virtual void OnAchievementProgress(AchievementTask task, Triggers.Conditions.ICondition condition)
        {
            ProgressMobilePlatformAchievementCommand cmd = new ProgressMobilePlatformAchievementCommand(task);

            cmd.Execute();
        }

        #endregion

        protected override void InitializeSelf()
				{
            // Init runs only once per process and only when the user's CurrentLevel has reached
            // the mobile_achievements_min_level constant; e.g. with a minimum of 5, a level-3 user
            // gets neither init nor authentication.
            if( !_init && (Const.Get("mobile_achievements_min_level") <= ServiceLocator.Instance.GetService<IUserManager>().User.CurrentLevel))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[Mobile Platform] Init");
                }
                Init();

            }

            // Checked separately, so a manager whose Init ran earlier authenticates again without
            // a second Init.
            if (_init)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[Mobile Platform] Auth");
                }
                Authenticate();
            }
			// Set even when Init was skipped or authentication has not succeeded.
			IsInitializedSelf = true;
		}

        /// <summary>
        /// The base version only sets the flag; subclasses override it to set up their platform
        /// before setting it.
        /// </summary>
        protected virtual void Init()
        {
            _init = true;
        }
    }
}
