/*
 * Carries the product to discard and the confirm callback; the popup is shown at normal priority
 * as an overlay.
 */
using UnityEngine;

using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class DiscardProductNotificationData : BaseNotificationData
    {
        public DiscardProductNotificationData()
        {
        }

        public override PopupPriority Priority
        {
            get
            {
                return PopupPriority.PRIORITY_NORMAL;
            }
        }

        public IUserProduct Product { get; set; }
        
        /// <summary>
        /// Called by DiscardProductNotification.OnConfirm with the notification itself as argument.
        /// </summary>
        public NotificationButton.NotificationDelegate OnConfirmed { get; set; }

        public override WindowMode WindowMode
        {
            get { return WindowMode.ShowOverlay; }
        }
    }
}
