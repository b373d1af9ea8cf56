/*
 * A ShowPopupMessage preset for a text popup in a StandardNotification. When no buttons are given,
 * it uses a single OK button with no handler. With showInForeignPark the data's flags get
 * PopupFlag.CanBeShownInForeignPark, and otherwise no flags are set.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class ShowTextMessage : ShowPopupMessage
    {
        public ShowTextMessage(object sender, string text, string title, string icon = null,
            NotificationButton[] buttons = null, bool showInForeignPark = false, NotificationButton.NotificationDelegate onClose = null): base(sender,
            new NotificationConfig(typeof(StandardNotification),
                buttons ?? new NotificationButton[]{
                    new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard)
                }, new StandardNotificationData()
                {
                    Title = title,
                    Content = text,
                    Icon = icon,
                    AdditionalFlags = showInForeignPark ? PopupFlag.CanBeShownInForeignPark : 0,
                    OnClose = onClose
                }
            ))
        {
        }

        /// <summary>
        /// Passes false for showInForeignPark and no onClose, so buttons listed inline get neither
        /// option.
        /// </summary>
        public ShowTextMessage(object sender, string text, string title, string icon, params NotificationButton[] buttons)
            : this(sender, text, title, icon, buttons, false, null)
        {
        }
    }
}
