/*
 * A bus message that carries a batch of backend notification records, readable from outside only
 * through Notifications.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class NotificationsReceivedMessage : MessageBase
    {
        public NotificationsReceivedMessage(object sender, IEnumerable<VOBackendNotification> data) : base(sender)
        {
            Notifications = data;
        }

        public IEnumerable<VOBackendNotification> Notifications { get; private set; }
    }
}
