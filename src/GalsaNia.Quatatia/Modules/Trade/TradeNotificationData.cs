/*
 * Notification data that pairs an offered and a requested tradable with two subtitles. It always
 * asks for WindowMode.ShowOverlay.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Notifications;
    using System;

    public class TradeNotificationData<TTradable> : BaseNotificationData where TTradable : ITradable
    {
        public TTradable Offer { get; set; }

        public TTradable Request { get; set; }

        public String LeftSubTitle { get; set; }

        public string RightSubTitle { get; set; }

        public override WindowMode WindowMode
        {
            get
            {
                return WindowMode.ShowOverlay;
            }
        }
    }
}
