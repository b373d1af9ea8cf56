/*
 * Renders one chat message: its text, a date line that can be hidden, and one of two bubbles
 * depending on whether the friend wrote it. A null message hides the whole row.
 */
using System;

using GalsaNia.Quatatia.Helper;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends
{
    public class FriendMessageViewModel : ViewModelBehavior
    {
        public Text Text;
        public Text Date;
        public Image FriendBubble;
        public Image OwnBubble;
        public IFriendMessage FriendMessage { get; set; }

        /// <summary>
        /// Setting FriendMessage does not redraw the row, so Refresh must be called afterwards. The
        /// date text is filled in even when the date line is hidden.
        /// </summary>
        public void Refresh(bool isFriend, bool showDate)
        {
            if (FriendMessage == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            Text.text = FriendMessage.Message;
            Date.gameObject.SetActive(showDate);
            Date.text = DateUtils.DateOnlyString(FriendMessage.Created.DateTime);

            FriendBubble.gameObject.SetActive(isFriend);
            OwnBubble.gameObject.SetActive(!isFriend);
        }
    }
}
