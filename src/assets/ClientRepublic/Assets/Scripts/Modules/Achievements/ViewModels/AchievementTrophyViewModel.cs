/*
 * Trophy icon for one achievement level that switches between an active and an inactive object
 * according to the level's Fulfilled flag. Setting AchievementLevelInfo redraws it.
 */
namespace GalsaNia.Quatatia.Modules.Achievements.ViewModels
{
    using GalsaNia.Quatatia.Modules.Achievements.Tooltip;

    using UnityEngine;

    public class AchievementTrophyViewModel : ViewModelBehavior, IAchievementLevelProvider
    {
        #region Fields

        public GameObject ActiveState;

        public GameObject InactiveState;

        private AchievementLevelInfo _levelInfo;

        #endregion

        #region Public Properties

        public AchievementLevelInfo AchievementLevelInfo
        {
            get
            {
                return this._levelInfo;
            }

            set
            {
                this._levelInfo = value;
                this.Refresh();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exactly one of the two states is active after a refresh, and this expects a non-null
        /// level info.
        /// </summary>
        private void Refresh()
        {
            this.ActiveState.SetActive(this._levelInfo.Fulfilled);
            this.InactiveState.SetActive(!this._levelInfo.Fulfilled);
        }

        #endregion
    }
}
