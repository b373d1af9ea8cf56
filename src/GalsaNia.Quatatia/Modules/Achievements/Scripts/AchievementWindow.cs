/*
 * Window that lists the user's active achievements in a swipe list. OnAwake creates the list
 * provider once, and registerServices fetches the achievement manager. Init fills and sorts the
 * list and publishes a Visited news message. LateInit sets up the window hint, and the platform
 * button handler opens the platform's own achievement UI.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms;
using GalsaNia.Quatatia.Modules.Achievements.ViewModels;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements.Scripts
{
	public class AchievementWindow : BaseWindow
	{
		public SwipeListConfig SwipeListConfig;

		public HintViewModel Hint;

        public GameObject GooglePlayButton;
        public GameObject GameCenterButton;

		string HINT_TYPE = "hint_achievement_window";

		SwipeListContentProvider<UserAchievementViewModel, AchievementTask> _pageContentProvider;
        IAchievementManager _achievementManager;

        public override void OnAwake ()
        {
            base.OnAwake();

            // Created only once, so later awakes keep the same provider and its delegates.
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new SwipeListContentProvider<UserAchievementViewModel, AchievementTask>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateItem,
                    ResetDelegate = ResetItem
                };
            }
        }

        protected override void Init()
        {
            base.Init();

			// Google-only achievements are hidden; the rest are sorted by how close the first
			// condition of their next level is to its target, highest first.
			_pageContentProvider.UpdateData(_achievementManager.AllActiveAchievements
			                                .Where(a => !a.Template.GoogleOnly)
			                                .OrderByDescending( e => {
			                                                   	Triggers.Conditions.VOCondition condition = e.ConditionsByLevel[e.NextAchievementLevel][0];
			                                                   	// Targets above 1 are scaled to 90%: target 10 with
			                                                   	// progress 9 gives 9 / 9 = 1.0, the same as a
			                                                   	// finished one; targets of 1 or below are used as
			                                                   	// they are.
			                                                   	int count = condition.Target <= 1 ? condition.Target :(int)(condition.Target*0.9);
			                                                   	return (float)(condition.Progress)/(float)(count);
			                                                   }));

			SwipeListConfig.UpdateDataProvider(_pageContentProvider);

			// Tells listeners the window was visited, with GoogleOnly false and no specific
			// achievement.
			_bus.Publish(new AchievementLevelNewsMessage(this, AchievementLevelNewsMessage.NewsType.Visited, false));
            // The Google Play button is switched on at every Init.
            GooglePlayButton.SetActive(true);
        }

        protected override void LateInit()
        {
            base.LateInit();

            Hint.Config = new HintConfig(HINT_TYPE, Loca.Get("hint_achievement_window"));
            Hint.Refresh();
        }

        protected override void registerServices()
        {
            base.registerServices ();

            // Init reads this field to build the list.
            _achievementManager = _serviceLocator.GetService<IAchievementManager>();
        }

		void ResetItem (UserAchievementViewModel comp, int index)
		{
			// Clearing the achievement leaves a recycled item empty until UpdateItem assigns a new
			// one.
			comp.Achievement = null;
		}

		void UpdateItem (UserAchievementViewModel comp, AchievementTask data, int index)
		{
			comp.Achievement = data;
		}

        public void OnShowPlatformAchievements()
        {
            // Resolved at click time; the manager forces authentication before opening its UI.
            _serviceLocator.GetService<IMobilePlatformManager>().ShowAchievementsUI();
        }
	}
}
