/*
 * A ShowPopupMessage preset for a yes/no question in a StandardNotification. Both constructors
 * build a localized Yes button that calls yesDelegate and a localized No button. In the first
 * constructor No has no handler, and in the second it calls noDelegate. Both buttons are of
 * Standard type, and any prices go into the popup data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class ShowTextMessageYesNo : ShowPopupMessage
    {
        public ShowTextMessageYesNo(object sender, string text, string title, string icon,
            NotificationButton.NotificationDelegate yesDelegate, IEnumerable<IBasePrice> prices = null) : base(sender,
            new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_yes"), yesDelegate, NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard)
                }, new StandardNotificationData()
                {
                    Title = title,
                    Content = text,
                    Icon = icon,
                    Prices = prices
                }
            ))
        {
        }

        /// <summary>
        /// Use this overload to react to No; passing null for noDelegate works like the first
        /// constructor.
        /// </summary>
        public ShowTextMessageYesNo(object sender, string text, string title, string icon,
            NotificationButton.NotificationDelegate yesDelegate,
            NotificationButton.NotificationDelegate noDelegate, IEnumerable<IBasePrice> prices = null) : base(sender,
            new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("alert_button_yes"), yesDelegate, NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("alert_button_no"), noDelegate, NotificationButtonType.Standard)
                }, new StandardNotificationData()
                {
                    Title = title, 
                    Content = text, 
                    Icon = icon, 
                    Prices = prices
                }
            ))
        {
        }
    }
}
