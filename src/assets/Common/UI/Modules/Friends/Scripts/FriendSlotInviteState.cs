/*
 * Shows a pending friend request in a slot and turns clicks into Unity messages sent up the
 * hierarchy. FriendInvited means the friend sent the invite, so only the accept button is shown;
 * UserInvited means the user sent it, so only the delete button is shown. Both show the friend's
 * name and the relation's creation date, and all other states or a null friend hide the component.
 */
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSlotInviteState : MonoBehaviour
    {
        public Text Info;
        
        public Text Name;
        
        public GameObject DeleteInviteButton;
        
        public GameObject AcceptInviteButton;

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
        
        public void OnClick()
        {
            // Any state other than FriendInvited, including UserInvited, asks to delete the
            // invite. Friend must be non-null here, since the state is read without a check.
            if (this.Friend.State == FriendState.FriendInvited)
            {
                base.SendMessageUpwards("AcceptFriendInvite", this.Friend);
            }
            else
            {
                base.SendMessageUpwards("DeleteInvite", this.Friend);
            }
        }
        
        public void DeleteFriendInvite()
        {
            base.SendMessageUpwards("DeleteInvite", this.Friend);
        }
        
        /// <summary>
        /// Routes a click on the name text through the same accept-or-delete choice.
        /// </summary>
        public void OnLimitedLengthTextClick()
        {
            this.OnClick();
        }
        
        private void Refresh()
        {
            if (this.Friend == null)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                switch (this.Friend.State)
                {
                    case FriendState.FriendInvited:
                        base.gameObject.SetActive(true);
                        this.DeleteInviteButton.SetActive(false);
                        this.AcceptInviteButton.SetActive(true);
                        this.Name.text = this.Friend.Name;
                        this.Info.text = Loca.Get("friend_request_friend_invited", "invite_date", DateUtils.DateOnlyString(this.Friend.Relation.Created.DateTime));
                        break;
                    case FriendState.UserInvited:
                        base.gameObject.SetActive(true);
                        this.DeleteInviteButton.SetActive(true);
                        this.AcceptInviteButton.SetActive(false);
                        this.Name.text = this.Friend.Name;
                        this.Info.text = Loca.Get("friend_request_user_invited", "invite_date", DateUtils.DateOnlyString(this.Friend.Relation.Created.DateTime));
                        break;
                    default:
                        base.gameObject.SetActive(false);
                        break;
                }
            }
        }
    }
}
