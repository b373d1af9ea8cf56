/*
 * Shows a friend slot whose friendship was deleted, with the friend's name and a date one day
 * after the deletion. The component hides itself for a null friend or any other state. Clicks are
 * sent up the hierarchy as OnDeletedFriendClicked with no argument.
 */
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendSlotDeletedState : MonoBehaviour
    {
        public Text Info;
        
        public Text Name;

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
            base.SendMessageUpwards("OnDeletedFriendClicked");
        }
        
        /// <summary>
        /// Lets a click on the name text act the same as a click on the slot.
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
                    case FriendState.Deleted:
                        base.gameObject.SetActive(true);
                        this.Name.text = this.Friend.Name;
                        // Adds 86400 seconds (one day) to the deletion time, then drops the time
                        // of day: deleted on the 5th at 18:00 shows the 6th.
                        this.Info.text = Loca.Get("friend_request_friend_deleted", "delete_date", DateUtils.DateOnlyString(this.Friend.Relation.Deleted.DateTime.AddSeconds((double)86400)));
                        break;
                    default:
                        base.gameObject.SetActive(false);
                        break;
                }
            }
        }
    }
}
