/*
 * Task condition that counts achievement level unlocks. Init fetches the achievement manager and
 * subscribes to level news through the base Subscribe helper. Each Unlocked message for a
 * non-Google achievement adds one to Progress, and CalcProgress reports that running count.
 * Clicking the task publishes a navigation request that shows the achievement window.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    using System;
    using System.ComponentModel;

    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Achievements;
    using GalsaNia.Quatatia.Modules.Achievements.Scripts;
    using GalsaNia.Quatatia.Modules.Triggers.Actions;
    using GalsaNia.Quatatia.Services;

    using Newtonsoft.Json;

    using UnityEngine;

    [Serializable]
    [Description("Is fulfilled if any achievement level is completed")]
    public class AnyAchievementLevelCompletedCondition : VOTaskCondition
    {
        #region Fields

        private IAchievementManager _achievementManager;

        #endregion

        public AnyAchievementLevelCompletedCondition()
        {
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_achievement_near_completion");
        }

        #region Methods

        protected override void Init()
        {
            this._achievementManager = ServiceLocator.Instance.GetService<IAchievementManager>();

            // The subscription token goes to the base class's Subscribe, which keeps it on this
            // condition.
            this.Subscribe(this._bus.Subscribe<AchievementLevelNewsMessage>(this.OnAchievementUnlocked));
        }

        private void OnAchievementUnlocked(AchievementLevelNewsMessage msg)
        {
            // Other news types and Google-only achievements leave the counter unchanged.
            if (msg.Type == AchievementLevelNewsMessage.NewsType.Unlocked && msg.GoogleOnly == false)
            {
                // Each qualifying unlock counts once, so two unlocks in a row give a Progress of
                // 2.
                this.Progress++;
            }
        }

        /// <summary>
        /// The icon getters return null and the tooltip returns an empty string, so this task shows
        /// no icons and no tooltip text.
        /// </summary>
        public override Sprite GetIcon()
        {
            return null;
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // ignoreMessageMode: true is passed so that the window is shown on click.
            this._bus.Publish(new Navigate(this, typeof(AchievementWindow), NavigateAction.Show, ignoreMessageMode: true));
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        /// <summary>
        /// Progress is accumulated by the event handler rather than computed from the manager.
        /// </summary>
        protected override int CalcProgress()
        {
            return this.Progress;
        }

        #endregion
    }
}
