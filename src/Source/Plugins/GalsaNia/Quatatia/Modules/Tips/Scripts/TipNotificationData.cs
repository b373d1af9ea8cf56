/*
 * Notification data carrying the tip to show; it opens as an overlay and adds the base class's
 * AdditionalFlags to the default popup flags.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipNotificationData : BaseNotificationData
    {
        public ITip Tip { get; set; }

        public override WindowMode WindowMode
        {
            get { return WindowMode.ShowOverlay; }
        }

        public override PopupFlag DefaultPopupsFlags
        {
            get { return PopupFlag.Default | AdditionalFlags; }
        }
    }
}
