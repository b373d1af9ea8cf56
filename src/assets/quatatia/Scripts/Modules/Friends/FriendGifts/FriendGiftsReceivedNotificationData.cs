/*
 * Carries received gift lists for the gift popup, which is shown at normal priority as an overlay.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class FriendGiftsReceivedNotificationData : BaseNotificationData
    {
        public override PopupPriority Priority
        {
            get
            {
                return PopupPriority.PRIORITY_NORMAL;
            }
        }

        public override WindowMode WindowMode
        {
            get
            {
                return WindowMode.ShowOverlay;
            }
        }




        /// <summary>
        /// FriendGiftsManager sets this either to a copy of the whole buffer or to one friend's
        /// lists.
        /// </summary>
        public IEnumerable<VOFriendGiftList> Gifts { get; set; }
    }
}
