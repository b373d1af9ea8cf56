/*
 * A bus message saying a popup has opened; AbstractNotification.Init sends it with its concrete
 * type.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class PopupOpenedMessage : MessageBase
    {
        public PopupOpenedMessage(object sender, Type popupType) : base(sender)
        {
            this.PopupType = popupType;
        }

        public Type PopupType { get; private set; }
    }
}
