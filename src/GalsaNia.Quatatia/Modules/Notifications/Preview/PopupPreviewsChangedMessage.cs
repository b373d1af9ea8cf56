/*
 * A bus message that carries only a sender; it says the popup preview set changed.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    public class PopupPreviewsChangedMessage : MessageBase
    {
        public PopupPreviewsChangedMessage(object sender) : base(sender)
        {
        }
    }
}
