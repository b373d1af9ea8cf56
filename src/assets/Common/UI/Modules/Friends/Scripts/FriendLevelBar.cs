/*
 * Draws a friendship XP bar between the XP needed for the friend's current level and the next one.
 * For example, at level 4 with thresholds 100 and 250 and current XP 175, the bar is half full and
 * the labels read "4" and "5". A null friend leaves the previous values on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendLevelBar : MonoBehaviour
    {
        public ProgressBar XpBar;
        
        public Text CurrentLevel;
        
        public Text TargetLevel;
        
        private IFriend _friend;

        public IFriend Friend
        {
            get
            {
                return this._friend;
            }
            set
            {
                this._friend = value;
                this.Refresh();
            }
        }

        private void Refresh()
        {
            if (this.Friend != null)
            {
                var level = this.Friend.FriendLevel;
                this.XpBar.MinAmount = this.Friend.GetXpForLevel(level);
                this.XpBar.MaxAmount = this.Friend.GetXpForLevel(level + 1);
                this.XpBar.CurrentAmount = this.Friend.CurrentFriendLevelXp;
                this.CurrentLevel.text = level.ToString();
                this.TargetLevel.text = (level + 1).ToString();
            }
        }
    }
}
