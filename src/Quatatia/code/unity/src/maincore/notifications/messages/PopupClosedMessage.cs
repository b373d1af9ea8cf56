/*
 * A bus message saying that a popup of the given type has closed.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class PopupClosedMessage : MessageBase
    {
        public PopupClosedMessage(object sender, Type popupType) : base(sender)
        {
            this.PopupType = popupType;
        }

        public Type PopupType { get; private set; }
    }
}
