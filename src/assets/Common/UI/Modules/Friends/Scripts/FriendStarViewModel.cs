/*
 * Shows a two-heart icon for a friend slot that reflects help in both directions, and sends a
 * visit request when clicked.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendStarViewModel : MonoBehaviour
    {
        
        public Image Sprite;
        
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
        
        private void Awake()
        {
            // Sets the all-grey default before any friend is assigned.
            this.Sprite.sprite = IconUtils.GetIcon("2_hearts_grey");
        }
        
        public void OnClick()
        {
            // Sends VisitFriend up the hierarchy only if the user has not helped this friend yet;
            // otherwise the click does nothing.
            if (!this.Friend.Relation.HelpedFriend(this.Friend.Id))
            {
                base.SendMessageUpwards("VisitFriend", this.Friend);
            }
        }
        
        private void Refresh()
        {
            // Picks one of four sprites from two flags: both FriendHelped and HelpedFriend true
            // give "2_hearts_pink", only FriendHelped gives "2_hearts_l_grey", only HelpedFriend
            // gives "2_hearts_r_grey", and neither gives "2_hearts_grey". Friend must be non-null,
            // as it is read without a check.
            string spriteName;

            if (this.Friend.Relation.FriendHelped(this.Friend.Id) && this.Friend.Relation.HelpedFriend(this.Friend.Id))
            {
                spriteName = "2_hearts_pink";
            }
            else if (this.Friend.Relation.FriendHelped(this.Friend.Id))
            {
                spriteName = "2_hearts_l_grey";
            }
            else if (this.Friend.Relation.HelpedFriend(this.Friend.Id))
            {
                spriteName = "2_hearts_r_grey";
            }
            else
            {
                spriteName = "2_hearts_grey";
            }
            this.Sprite.sprite = IconUtils.GetIcon(spriteName);
        }
    }
}
