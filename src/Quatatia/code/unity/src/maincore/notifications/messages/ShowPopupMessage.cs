/*
 * A bus message that asks for a popup and carries the type to show, its buttons and its data. One
 * constructor copies these from a NotificationConfig and the other takes them directly.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class ShowPopupMessage : MessageBase
    {
        public Type PopupType;
        public IEnumerable<NotificationButton> Buttons;
        public INotificationData Data;

        /// <summary>
        /// config is read at once, so a null config throws here.
        /// </summary>
        public ShowPopupMessage(object sender, NotificationConfig config) : base(sender)
        {
            this.PopupType = config.Type;
            this.Buttons = config.Buttons;
            this.Data = config.Data;
        }

        public ShowPopupMessage(object sender, Type type, IEnumerable<NotificationButton> buttons, INotificationData data) : base(sender)
        {
            this.PopupType = type;
            this.Buttons = buttons;
            this.Data = data;
        }
    }
}
