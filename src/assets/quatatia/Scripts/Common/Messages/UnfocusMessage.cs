/*
 * A message that carries only its sender, with no payload beyond MessageBase.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park
{
    public class UnfocusMessage : MessageBase
    {
        public UnfocusMessage(object sender) : base(sender)
        {
        }
    }
}
