/*
 * A ShowPopupMessage preset for errors. It opens a StandardNotification with the attention icon
 * and one OK button that only closes the popup. When no title is given, it uses the localized
 * general_error title.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class ShowErrorMessage : ShowPopupMessage
    {
        public ShowErrorMessage(object sender, string text, string title = null) : base(sender, new NotificationConfig(typeof(StandardNotification), 
                new NotificationButton[]{
                    new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard)
                }, new StandardNotificationData()
                {
                    Title = title ?? Loca.Get("general_error"),
                    Content = text,
                    Icon = "icon_attention"
                }
            ))
        {
        }
    }
}
