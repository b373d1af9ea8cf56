/*
 * Shows an occupied friend slot for an accepted friend: level, name, avatar icon and the help
 * heart view. The component hides itself for a null friend or any state other than Accepted. The
 * messages button sends ShowMessages up the hierarchy with the friend.
 */
using UnityEngine.UI;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSlotOccupiedState : ViewModelBehavior
    {
        
        public Text Name;
        
        public Text Level;
        
        public FriendStarViewModel HelpInfo;
        
        public Image Avatar;
        
        public Image Highlight;
        
        private IFriend _friend;
        
        private IUserLevelProvider _userLevel;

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
        
        public void MessagesClicked()
        {
            base.SendMessageUpwards("ShowMessages", this.Friend);
        }

        protected override void registerServices()
        {
            base.registerServices();
            // Resolved when the component registers its services; nothing in this class reads it
            // afterward.
            this._userLevel = this._serviceLocator.GetService<IUserLevelProvider>();
        }
        
        private void Refresh()
        {
            if (this.Friend == null || this.Friend.State != FriendState.Accepted)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                base.gameObject.SetActive(true);
                this.Level.text = this.Friend.Level.ToString();
                // Passes the friend on to the heart view, which picks its icon from the help
                // flags.
                this.HelpInfo.Friend = this.Friend;
                this.Name.text = this.Friend.Name;
                // A friend without an avatar id gets the named fallback icon instead of a null
                // sprite.
                if (this.Friend.AvatarId != null)
                {
                    this.Avatar.sprite = IconUtils.GetIcon(this.Friend.AvatarId);
                }
                else
                {
                    this.Avatar.sprite = IconUtils.GetIcon("icon_missing_production");
                }
            }
        }
    }
}
