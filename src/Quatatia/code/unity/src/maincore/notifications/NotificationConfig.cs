/*
 * Holds a popup's type, buttons and data together; ShowPopupMessage copies these three fields.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NotificationConfig
    {
        public Type Type;
        public IEnumerable<NotificationButton> Buttons;
        public INotificationData Data;

        public NotificationConfig(Type type, IEnumerable<NotificationButton> buttons, INotificationData data)
        {
            this.Type = type;
            this.Buttons = buttons;
            this.Data = data;
        }
    }
}
