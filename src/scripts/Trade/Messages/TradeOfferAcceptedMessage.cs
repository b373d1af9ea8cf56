/*
 * Bus message that carries only its sender. Its type alone is the signal.
 */
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    using Core.Messages;

    public class TradeOfferAcceptedMessage : MessageBase
    {
        public TradeOfferAcceptedMessage(object sender)
            : base(sender)
        {
        }
    }
}
