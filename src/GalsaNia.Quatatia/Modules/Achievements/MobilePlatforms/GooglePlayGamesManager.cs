/*
 * Google Play Games variant of the platform manager. Init configures and activates
 * PlayGamesPlatform so that Unity's Social calls go through it, and a successful login places
 * popups at the top. SyncPlatformProgress raises Google's incremental steps up to the summed local
 * condition progress and completes finished achievements that Google still shows locked.
 * ProgressResponseReceived repeats the step update for one task after the server confirms
 * progress, or unlocks a non-incremental achievement whose last level is done.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.WebServices;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine;
using GooglePlayGames.BasicApi;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms
{
    public class GooglePlayGamesManager : AbstractMobilePlatformManager
    {
        public GooglePlayGamesManager(IMessageBus messageBus, IAchievementManager achievementManager) : base(messageBus, achievementManager)
        {
        }

        protected override void Init()
        {
            try
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
                // Activate makes Play Games the platform behind Social, which the base class's
                // Social.localUser and Social.ReportProgress calls use.
                PlayGamesPlatform.Activate();

                _init = true;
            }
            catch (Exception)
            {
                // A throw leaves _init false, so InitializeSelf never calls Authenticate for this
                // manager.
                _init = false;
            }
        }

        /// <summary>
        /// The cast relies on Activate having run, which holds because Authenticate is only reached
        /// while _init is set, and _init is only set after Activate.
        /// </summary>
        protected override void OnAuthenticationSucess()
        {
            ((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.TOP);
        }

        protected override void SyncPlatformProgress()
        {
            foreach (AchievementTask task in _activeAchievementTasks)
            {
                // Local progress is the sum of every condition's progress at the task's next
                // level; e.g. conditions at 3 and 4 give 7.
                int currentProgress = 0;
                foreach(Triggers.Conditions.VOCondition con in task.Template.AchievementLevels[task.NextAchievementLevel].Conditions)
                {
                    currentProgress += con.Progress;
                }
                var googleAchiev = PlayGamesPlatform.Instance.GetAchievement(task.Template.GoogleId);

                // Logged in every build, not only debug builds.
                Debug.LogFormat("[Google Play] Syncing Achievement {0} with {1}, our progress: {2}, google progress: {3}, IsIncremental: {4}",
                                task.Template.Id, googleAchiev.Name, currentProgress, googleAchiev.CurrentSteps, googleAchiev.IsIncremental);

                // sync incremental achievements by syncing save data and doing the required google incremental upgrades
                if (googleAchiev.IsIncremental && googleAchiev.CurrentSteps < currentProgress)
                {
                    Debug.Log("[Google Play] Correcting Google Play Achievement Progress for " + googleAchiev.Name + " (" + googleAchiev.Id + ")");

                    // Only ever raises Google's steps: local 7 against Google 5 increments by 2,
                    // while Google 9 against local 7 is left alone.
                    IncrementAchievement(googleAchiev.Id, 
                                         (currentProgress - googleAchiev.CurrentSteps));
                }
            }

            foreach (VOAchievement achiev in _finishedAchievements)
            {
                var googleAchiev = PlayGamesPlatform.Instance.GetAchievement(achiev.GoogleId);

                // Achievements already unlocked on Google are skipped; incremental ones get
                // exactly the missing steps, e.g. total 10 with 6 done adds 4.
                if (!googleAchiev.IsUnlocked)
                {
                    if (googleAchiev.IsIncremental)
                    {
                        IncrementAchievement(googleAchiev.Id, googleAchiev.TotalSteps - googleAchiev.CurrentSteps);
                    }
                    else 
                    {
                        // Social.ReportProgress takes a percentage, so 100 marks the achievement
                        // as complete.
                        UnLockAchievement(googleAchiev.Id, 100.0f);
                    }
                }
            }
        }

        public override void ProgressResponseReceived(AchievementTask task)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("[Google Play] Progress: " + task.Template.GoogleId);
            }

            var googleAchiev = PlayGamesPlatform.Instance.GetAchievement(task.Template.GoogleId);

            // received from server, only increment by what user already has locally
            if (googleAchiev.IsIncremental)
            {
                int currentProgress = 0;
                foreach (Triggers.Conditions.VOCondition con in task.Template.AchievementLevels[task.NextAchievementLevel].Conditions)
                {
                    currentProgress += con.Progress;
                }
                // Sends the step difference without the comparison SyncPlatformProgress makes;
                // e.g. local 7 and Google 5 send 2.
                IncrementAchievement(googleAchiev.Id, (currentProgress - googleAchiev.CurrentSteps));
            }
            else if (task.Fulfilled && !task.HasNextLevel)
            {
                // A non-incremental achievement unlocks only when the task is fulfilled and has no
                // next level, meaning its final level is done.
                UnLockAchievement(task.Template.GoogleId, 100.0f);
            }
        }

        public void UnLockAchievement(string identifier, double progress)
        {
            // Reports only after authentication; an empty identifier is ignored, and the result
            // callback discards the success flag.
            if (!string.IsNullOrEmpty(identifier) && AbstractMobilePlatformManager._auth)
            {
                Social.ReportProgress(identifier, progress, (b) =>
                {
                    return;
                });
            }
        }

        public void IncrementAchievement(string identifier, int steps)
        {
            // Unlike UnLockAchievement, this does not check _auth before calling Play Games.
            if (!string.IsNullOrEmpty(identifier))
            {
                PlayGamesPlatform.Instance.IncrementAchievement(identifier, steps, (b) =>
                {
                    return;
                });
            }
        }
    }
}
