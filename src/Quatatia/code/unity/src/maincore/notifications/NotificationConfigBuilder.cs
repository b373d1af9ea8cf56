/*
 * Builds the configuration for a standard popup with one confirm button. The button's label is the
 * Loca.Get lookup of confirmationText (alert_button_yes by default), and its click calls
 * OnConfirmed. Title, content, icon, prices and the OnClose callback go into
 * StandardNotificationData.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public static class NotificationConfigBuilder
    {
        public static NotificationConfig CreatePopupNotificationConfig(string title,
                                                                string content,
                                                                NotificationButton.NotificationDelegate OnConfirmed,
                                                                IEnumerable<IBasePrice> prices,
                                                                string icon = null,
                                                                NotificationButton.NotificationDelegate OnClose = null,
                                                                string confirmationText = "alert_button_yes")
        {
            // The button is of Standard type, so AbstractNotification builds it from ButtonPrefab
            // and not from the green or negative prefab.
            return new NotificationConfig(typeof(StandardNotification),
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get(confirmationText), OnConfirmed, NotificationButtonType.Standard),
                }, new StandardNotificationData()
                {
                    Title = title,
                    Content = content,
                    Icon = icon,
                    Prices = prices,
                    OnClose = OnClose
                }
            );
        }
    }
}
