/*
 * Badge that counts achievements whose next-level condition is almost fulfilled. It shows that
 * number only when the count is above zero and the linked unlockable button, if there is one, is
 * unlocked. When achievements initialize, it resets the count and walks every active achievement
 * that is not Google only. For each one it takes the first condition of the next level, counts it
 * if it is already almost fulfilled, and hooks its events. Later events add their value to the
 * count, fulfilment unhooks a condition, and Dipose unhooks all of them and zeroes the count.
 */
namespace GalsaNia.Quatatia.Modules.Achievements
{
    using System.Linq;

    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Unlocking.Scripts;

    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementNewIndicator : ViewModelBehavior
    {
        #region Fields

        public UnlockableButton UnlockableButton;

        public GameObject Image;

        public Text NewText;

        private IAchievementManager _achievementManager;

        /// <summary>
        /// Number of tracked conditions currently almost fulfilled; it drives both visibility and
        /// the badge text.
        /// </summary>
        private int _amount;

        #endregion

        #region Public Methods and Operators

        public override void OnAwake()
        {
            base.OnAwake();

            // Both handlers read _achievementManager, which registerServices fills from the
            // service locator.
            this._bus.Subscribe<AchievementsInitializedMessage>(this.OnAchievementsInitialized);
            this._bus.Subscribe<AchievementLevelNewsMessage>(this.OnAchievementLevelFinished);

            // Unity's bool conversion is false for a null or destroyed object, so without a button
            // the lock state never hides the badge.
            if (this.UnlockableButton)
            {
                this.UnlockableButton.OnLockedStateChanged += this.OnLockedStateChanged;
            }
        }

        private void OnAchievementsInitialized(AchievementsInitializedMessage msg)
        {
            // Resetting first means a repeated initialization message recounts from scratch
            // instead of adding to the old total.
            this._amount = 0;

            var achievements = this._achievementManager.AllActiveAchievements;
            foreach (AchievementTask achievementTask in achievements.Where(a => !a.Template.GoogleOnly))
            {
                // Only the first condition of the next level is tracked, one per achievement.
                var condition = achievementTask.ConditionsByLevel[achievementTask.NextAchievementLevel][0];

                this.Init(condition);
                this.SetData(condition);
            }
        }

        public void SetData(Triggers.Conditions.ICondition condition)
        {
            condition.OnFullfilled += this.OnFulfilled;
            condition.OnAlmostFulfilledChanged += this.OnAlmostFulfilledChanged;
        }

        #endregion

        #region Methods

        private void OnLockedStateChanged()
        {
            this.Refresh();
        }

        /// <summary>
        /// The value is added as a signed change to the count, not stored as a new total.
        /// </summary>
        private void OnAlmostFulfilledChanged(int value)
        {
            this._amount += value;
            this.Refresh();
        }

        /// <summary>
        /// Unhooks both events; the count is not decremented here.
        /// </summary>
        private void OnFulfilled(Triggers.Conditions.ICondition condition)
        {
            condition.OnFullfilled -= this.OnFulfilled;
            condition.OnAlmostFulfilledChanged -= this.OnAlmostFulfilledChanged;
        }

        private void OnAchievementLevelFinished(AchievementLevelNewsMessage msg)
        {
            // Only unlock news for a non-Google achievement that still has a further level leads
            // to a new condition being tracked.
            if (msg.Achievement != null && msg.Achievement.HasNextLevel && msg.Type == AchievementLevelNewsMessage.NewsType.Unlocked
                && !msg.GoogleOnly)
            {
                // Reads the condition list at NextAchievementLevel + 1, which the HasNextLevel
                // check above guards.
                var condition = msg.Achievement.ConditionsByLevel[msg.Achievement.NextAchievementLevel + 1][0];
                this.SetData(condition);
                this.Init(condition);
            }
        }

        private void Init(Triggers.Conditions.ICondition condition)
        {
            if (condition.AlmostFulfilled)
            {
                this._amount++;
            }

            this.Refresh();
        }

        public void Refresh()
        {
            // For example, a count of 3 with a locked button hides the badge, and a count of 0
            // hides it even with no button.
            var show = (!this.UnlockableButton || this.UnlockableButton.IsUnlocked) && this._amount > 0;

            this.gameObject.SetActive(show);
            this.Image.SetActive(show);
            // The text is rewritten even while the badge is hidden.
            this.NewText.text = this._amount.ToString();
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._achievementManager = ServiceLocator.Instance.GetService<IAchievementManager>();
        }

        /// <summary>
        /// Walks the same set of conditions that initialization hooked and unhooks each one before
        /// the count is zeroed.
        /// </summary>
        protected override void Dipose()
        {
            var achievements = this._achievementManager.AllActiveAchievements;
            foreach (AchievementTask achievementTask in achievements.Where(a => !a.Template.GoogleOnly))
            {
                var condition = achievementTask.ConditionsByLevel[achievementTask.NextAchievementLevel][0];
                this.OnFulfilled(condition);
            }

            this._amount = 0;

            base.Dipose();
        }

        #endregion
    }
}
