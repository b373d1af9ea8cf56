/*
 * Bus message whose sender is the trade manager after it has rebuilt its offer list.
 */
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    using Core.Messages;

    public class TradeOffersChangedMessage : MessageBase
    {
        public TradeOffersChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
