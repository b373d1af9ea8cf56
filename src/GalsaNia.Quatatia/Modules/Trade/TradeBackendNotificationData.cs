/*
 * Backend notification data that carries an offered and a requested tradable plus two subtitle
 * strings, with no behaviour of its own.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Notifications;
    using System;

    public class TradeBackendNotificationData<TTradable> : BackendNotificationData where TTradable : ITradable
    {
        public TTradable Offer { get; set; }

        public TTradable Request { get; set; }

        public String LeftSubTitle { get; set; }

        public string RightSubTitle { get; set; }
    }
}
