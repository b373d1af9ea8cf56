/*
 * A bus message naming a tip by its id, which is set at construction and read-only after.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Tips.Messages
{
    public class ShowTipMessage : MessageBase
    {
        public string TipId { get; private set; }

        public ShowTipMessage(object sender, string tipId) : base(sender)
        {
            TipId = tipId;
        }
    }
}
