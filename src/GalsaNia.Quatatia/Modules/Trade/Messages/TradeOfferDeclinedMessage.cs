/*
 * Bus message that carries only a sender. It is published when a decline response arrives.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    public class TradeOfferDeclinedMessage : MessageBase
    {

        public TradeOfferDeclinedMessage(object sender)
            : base(sender)
        {
        }
    }
}
