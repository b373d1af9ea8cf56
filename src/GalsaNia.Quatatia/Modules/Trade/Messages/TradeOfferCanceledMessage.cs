/*
 * Bus message that carries only a sender. It is published after a cancel response reports success.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    public class TradeOfferCanceledMessage : MessageBase
    {
        public TradeOfferCanceledMessage(object sender)
            : base(sender)
        {
        }
    }
}
