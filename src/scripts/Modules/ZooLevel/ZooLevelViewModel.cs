/*
 * Shows one zoo level row. SetData stores the row's level and the player's current level, then
 * Refresh either hides the row when no level is given or shows its number with one of three state
 * markers.
 */
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.ZooLevel
{
    public class ZooLevelViewModel : ViewModelBehavior
    {
        public Transform Locked;
        public Transform Unlocked;
        public Transform Current;
        public Text CurrentLevel;
        public Text Level;

        private int _currentLevel;
        private VOZooLevel _level;

        public void SetData(VOZooLevel level, int currentLevel)
        {
            _level = level;
            _currentLevel = currentLevel;

            Refresh();
        }

        protected void Refresh()
        {
            if (_level == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            Level.text = _level.Level.ToString();
            // Both texts show this row's level, not the player's current level.
            CurrentLevel.text = _level.Level.ToString();

            if (Locked != null)
            {
                // At most one marker is active: with current level 5, a row for 3 shows Unlocked,
                // 5 shows Current and 7 shows Locked; missing markers are skipped.
                Locked.gameObject.SetActive(_currentLevel < _level.Level);
            }

            if (Unlocked != null)
            {
                Unlocked.gameObject.SetActive(_currentLevel > _level.Level);
            }

            if (Current != null)
            {
                Current.gameObject.SetActive(_currentLevel == _level.Level);
            }
        }
    }
}
