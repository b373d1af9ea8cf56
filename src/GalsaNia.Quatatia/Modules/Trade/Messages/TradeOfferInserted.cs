/*
 * Bus message that carries nothing beyond its sender. Its type alone is the signal.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    public class TradeOfferInserted : MessageBase
    {
        public TradeOfferInserted(object sender)
            : base(sender)
        {
        }
    }
}
