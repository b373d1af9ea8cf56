/*
 * One tooltip row for a single level of an achievement. Drawing happens in Refresh, which runs
 * when either Achievement or Level is set but does nothing until both are set, with -1 meaning
 * that no level is chosen. It then shows the level title, the progress text of the level's first
 * condition, a check mark for levels already passed, the level's visualizable actions and a trophy
 * icon picked by level number. Init creates the action list provider, and only when ActionConfig
 * is assigned.
 */
namespace GalsaNia.Quatatia.Modules.Achievements.ViewModels
{
    using System.Linq;

    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Triggers.Actions;

    using UnityEngine;
    using UnityEngine.UI;

    public class AchievementToolTipItemViewModel : ViewModelBehavior
    {
        #region Fields

        private AchievementTask _achievement;

        /// <summary>
        /// The value -1 marks that no level is chosen, and Refresh skips drawing while it holds.
        /// </summary>
        private int _level = -1;

        #endregion

        #region Public Properties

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

        /// <summary>
        /// Level indexes into Template.AchievementLevels, so it must lie between 0 and that array's
        /// length minus one.
        /// </summary>
        public int Level
        {
            get
            {
                return this._level;
            }

            set
            {
                this._level = value;
                this.Refresh();
            }
        }

        #endregion

        #region Public Methods and Operators

        public void Refresh()
        {
            if (this._level == -1 || this._achievement == null)
            {
                return;
            }

            this.Title.text = this._achievement.GetTitleForAchievmentLevel(this._level);
            this.ProgressText.text = this._achievement.Template.AchievementLevels[this._level].Conditions[0].GetProgressText();
            // The check mark matches the trophy logic: with NextAchievementLevel 3, levels 0 to 2
            // get a check; if the achievement is fulfilled, every level does.
            this.CheckIcon.SetActive(this._level < this._achievement.NextAchievementLevel || this._achievement.Fulfilled);

            this.UpdateActions();

            if (this.TrophyIcon != null && this._achievement != null)
            {
                // Level 2, for example, asks IconUtils for the key "achievement_level_2".
                this.TrophyIcon.sprite = IconUtils.GetIcon("achievement_level_" + this._level);
            }
        }

        #endregion

        #region Methods

        private void UpdateActions()
        {
            // The provider is null if Init has not run yet or no ActionConfig is set, and then
            // actions are skipped.
            if (this._actionProvider != null)
            {
                this._actionProvider.UpdateData(
                    this._achievement.Template.AchievementLevels[this._level].Actions.Where(e => e is IVisualizableAction).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));
            }
        }

        protected override void Init()
        {
            base.Init();

            if (this._actionProvider == null && this.ActionConfig != null)
            {
                this._actionProvider = new ListProvider<IVisualizableAction, ActionViewModel>(this.ActionConfig)
                                           {
                                               UpdateDelegate =
                                                   this.UpdateAction
                                           };
            }
        }

        private void UpdateAction(ActionViewModel comp, IVisualizableAction data)
        {
            comp.Action = data;
        }

        #endregion

        #region Fields

        public Text Title;

        public Text ProgressText;

        public ListConfig ActionConfig;

        public GameObject CheckIcon;

        public Image TrophyIcon;

        protected ListProvider<IVisualizableAction, ActionViewModel> _actionProvider;

        #endregion
    }
}
