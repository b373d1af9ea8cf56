/*
 * Bus message whose sender is the trade manager after it has rebuilt its trade slot list.
 */
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    using Core.Messages;

    public class TradeSlotsChangedMessage : MessageBase
    {
        public TradeSlotsChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
