/*
 * Message carrying its sender and a ClearQueue flag that defaults to false and cannot change after
 * construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Notifications.Messages
{
    public class CloseCurrentPopupMessage : MessageBase
    {
        public CloseCurrentPopupMessage(object sender, bool clearPopupQueue = false) : base(sender)
        {
            ClearQueue = clearPopupQueue;
        }

        public bool ClearQueue { get; private set; }
    }
}
