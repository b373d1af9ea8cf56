/*
 * Carries the boosted items to BoostedItemsNotification, which also reads the title and content
 * from the base data, and shows the notification as an overlay.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoostedItemsNotificationData : BaseNotificationData
    {
        public BoostedItemsNotificationData(IEnumerable<IBoostedItem> boostedItems)
        {
            BoostedItems = boostedItems;
        }

        public IEnumerable<IBoostedItem> BoostedItems { get; set; }

        public override WindowMode WindowMode { get { return WindowMode.ShowOverlay; } }
    }
}
