/*
 * A bus message that asks to switch one PopupFlag on or off, as EnableFlag says.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Assets.Quatatia.Modules.Notifications.Messages
{
    public class SetPopupManagerFlagMessage : MessageBase
    {
        public SetPopupManagerFlagMessage(object sender, PopupFlag flag, bool enableFlag) : base(sender)
        {
            Flag = flag;
            EnableFlag = enableFlag;
        }

        public PopupFlag Flag { get; private set; }
        public bool EnableFlag { get; private set; }
    }
}
