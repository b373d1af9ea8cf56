/*
 * AchievementLevelInfo is the row data for one level: its title, its template and whether it
 * counts as fulfilled. UserAchievementViewModel draws one achievement and refreshes each time
 * Achievement is assigned. A null achievement hides the occupied state. Otherwise it shows the
 * current level title, the task text and progress of the next level's first condition, and
 * rebuilds the list of level infos. It then hands that list to a ListProvider, whose UpdateItem
 * passes each row to a trophy view.
 */
namespace GalsaNia.Quatatia.Modules.Achievements.ViewModels
{
    using System.Collections.Generic;

    using GalsaNia.Quatatia.Modules.Triggers.Conditions;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Services;

    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementLevelInfo
    {
        #region Fields

        public string AchievementLevelTitle;

        public VOAchievementLevel AchievementLevel;

        public bool Fulfilled;

        #endregion
    }

    public class UserAchievementViewModel : ViewModelBehavior
    {
        #region Fields

        private AchievementTask _achievement;

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigning this property is what redraws the view, so changes made to the task afterwards
        /// show only after another assignment.
        /// </summary>
        public AchievementTask Achievement
        {
            get
            {
                return this._achievement;
            }

            set
            {
                this._achievement = value;
                this.Refresh();
            }
        }

        #endregion

        #region Methods

        protected override void registerServices()
        {
            base.registerServices();

            this._loca = this._serviceLocator.GetService<ILocalization>();
        }

        private void UpdateItem(AchievementTrophyViewModel comp, AchievementLevelInfo data)
        {
            comp.AchievementLevelInfo = data;
        }

        private void Refresh()
        {
            // Returning early leaves the title, task and trophy list holding whatever the previous
            // achievement wrote.
            if (this._achievement == null)
            {
                this.OccupiedState.SetActive(false);
                return;
            }
            this.OccupiedState.SetActive(true);

            if (this.Title != null)
            {
                this.Title.text = this._achievement.CurrentLevelTitle;
            }

            // The task text and progress bar both describe the first condition of the next level.
            var condition = this._achievement.ConditionsByLevel[this._achievement.NextAchievementLevel][0];

            if (this.Task != null)
            {
                this.Task.text = condition.GetTaskText();
            }

            if (this.ConditionProgress != null)
            {
                this.ConditionProgress.SetData(condition);
            }

            // The list provider is created once and reused, while the row data is rebuilt on every
            // refresh.
            if (this._achievementLevels == null)
            {
                this._achievementLevels = new ListProvider<AchievementLevelInfo, AchievementTrophyViewModel>(this.AchievementLevelsList) { UpdateDelegate = this.UpdateItem };
            }

            this._levelsFulfilled = new List<AchievementLevelInfo>();
            for (var i = 0; i < this._achievement.Template.AchievementLevels.Length; i++)
            {
                var e = new AchievementLevelInfo();
                e.AchievementLevelTitle = this._achievement.GetTitleForAchievmentLevel(i);
                e.AchievementLevel = this._achievement.Template.AchievementLevels[i];

                // For example, with 4 levels and NextAchievementLevel 2, levels 0 and 1 are
                // fulfilled and levels 2 and 3 are not; a fulfilled achievement marks all 4.
                if (i < this._achievement.NextAchievementLevel || this._achievement.Fulfilled)
                {
                    e.Fulfilled = true;
                }
                else
                {
                    e.Fulfilled = false;
                }

                this._levelsFulfilled.Add(e);
            }

            this._achievementLevels.UpdateData(this._levelsFulfilled);
        }

        #endregion

        #region Fields

        public Text Title;

        public Text Task;

        public GameObject OccupiedState;

        public ConditionViewModel ConditionProgress;

        public ListConfig AchievementLevelsList;

        private ListProvider<AchievementLevelInfo, AchievementTrophyViewModel> _achievementLevels;

        private List<AchievementLevelInfo> _levelsFulfilled;

        private ILocalization _loca;

        #endregion
    }
}
