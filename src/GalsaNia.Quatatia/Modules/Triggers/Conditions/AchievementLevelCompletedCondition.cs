/*
 * Task condition tied to one achievement through AchievementId. Its progress is one less than that
 * achievement's next level index and is refreshed whenever an AchievementLevelNewsMessage arrives.
 * It shows that achievement's current task icon, and a click opens the achievement window. The
 * generated subclass is the type marked for the condition generator.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	/// <summary>
	/// Is fulfilled when the user has an achievement where the current level is completed 
	/// </summary>
	[Description("Is fulfilled when the user has an achievement where the current level is completed")]
	[Serializable]
	public class AchievementLevelCompletedCondition: VOTaskCondition
	{
		/// <summary>
		/// Resolved lazily through the AchievementManager property, not in the constructor.
		/// </summary>
		private IAchievementManager _achievementManager;

        public AchievementLevelCompletedCondition()
        {
        }

        [JsonProperty("achievement_id")]
		[ExcelField("items", "part_id [dont_import]", false)]
		[TypeConverter(typeof(ExcelFieldConverter))]
		public string AchievementId { get; set; }

		public IAchievementManager AchievementManager
		{
			get
			{
				// Fetched from the service locator on first access and cached afterwards.
				return _achievementManager ?? (_achievementManager = ServiceLocator.Instance.GetService<IAchievementManager>());
			}
		}

		protected override int CalcProgress()
		{
			var achievement = AchievementManager.AllActiveAchievements.Find(a => a.Template.Id == AchievementId);
			// A missing achievement gives 0; otherwise e.g. NextAchievementLevel 3 gives progress
			// 2.
			return achievement == null ? 0 : achievement.NextAchievementLevel - 1;
		}


        /// <summary>
        /// returns a string of the current progress status eg. smth like: Level 1/2
        /// </summary>
        public override string GetTaskText()
        {
            return Loca.Get("task_achievement_near_completion");
        }

		protected override void Init ()
		{
			// Any news message, Unlocked or Visited, triggers a refresh.
			Subscribe (_bus.Subscribe<AchievementLevelNewsMessage> (OnAchievementUnlocked));
		}

		void OnAchievementUnlocked (AchievementLevelNewsMessage msg)
		{
			RefreshProgress ();
		}

        public override UnityEngine.Sprite GetIcon()
        {
            var achievement = AchievementManager.AllActiveAchievements.Find(a => a.Template.Id == AchievementId);
            // Null when the user has no active achievement with this Id.
            return achievement == null ? null : achievement.GetCurrentTaskIcon;
        }

        public override string GetTooltip()
        {
            return String.Empty;
        }

        public override void OnClick()
        {
			_bus.Publish( new Navigate(this, typeof(Modules.Achievements.Scripts.AchievementWindow),
			                           NavigateAction.Show, WindowMode.None, null, true, true, true));
        }

        public override UnityEngine.Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }
	}

	/// <summary>
	/// Marker class whose attribute names the condition type to generate.
	/// </summary>
	[ConditionGenerator(typeof(AchievementLevelCompletedCondition))]
	public class AchievementLevelCompletedConditionGenerated : VOGeneratableCondition
	{
	}

}
