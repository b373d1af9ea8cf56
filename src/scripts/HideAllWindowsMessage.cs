/*
 * Message with no payload beyond the sender handed to MessageBase.
 */
using GalsaNia.Core.Messages;

public class HideAllWindowsMessage : MessageBase
{
    public HideAllWindowsMessage(object sender)
        : base(sender)
    {
    }
}
