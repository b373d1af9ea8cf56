/*
 * Trigger condition that becomes fulfilled once any active achievement's next level is at least
 * PercentDone percent complete. The check uses the first condition of that level and compares its
 * Progress divided by Target, times 100, against the threshold. Init has to run before
 * CalcProgress because it fetches the achievement manager.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    using System;
    using System.ComponentModel;
    using System.Linq;

    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Achievements;
    using GalsaNia.Quatatia.Modules.Triggers.Actions;
    using GalsaNia.Quatatia.Services;

    using Newtonsoft.Json;

    [Serializable]
    [Description("Is fulfilled when the user has an achievement that is near completion(e.g. >= 90%)")]
    public class AchievementNearCompletionCondition : VOCondition
    {
        #region Fields

        private IAchievementManager _achievementManager;

        #endregion

        public AchievementNearCompletionCondition()
        {
        }

        #region Public Properties

        [JsonProperty("percent_done")]
        [Description("Any achievement that has its current progress higher or equal to this value will fulfill this condition. (Range is 0-99)")]
        [DefaultValue(90)]
        public float PercentDone { get; set; }

        #endregion

        #region Public Methods and Operators

        public override string GetTaskText()
        {
            return Loca.Get("task_achievement_near_completion");
        }

        #endregion

        #region Methods

        protected override int CalcProgress()
        {
            // Returns 1 when some achievement reaches the threshold, 0 otherwise; for example
            // Progress 45 of Target 50 is 90%, which meets the default of 90. Unlike the badge,
            // this check does not skip Google-only achievements.
            return !_achievementManager.AllActiveAchievements.Where(
                a =>
                    {
                        var condition = a.ConditionsByLevel[a.NextAchievementLevel][0];
                        // With a Target of 0 the float division gives infinity, or NaN when
                        // Progress is also 0, and NaN compares false.
                        return (float)condition.Progress / (float)condition.Target * 100f >= this.PercentDone;
                    }).Any()
                       ? 0
                       : 1;
        }

        protected override void Init()
        {
            this._achievementManager = ServiceLocator.Instance.GetService<IAchievementManager>();
        }
        #endregion
    }
}
