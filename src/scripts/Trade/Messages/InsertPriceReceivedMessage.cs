/*
 * Bus message that carries an identifier and a price from a getInsertPrice response. Both are
 * fixed at construction.
 */
namespace GalsaNia.Quatatia.Modules.Trade.Messages
{
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Payment;
    
    public class InsertPriceReceivedMessage : MessageBase
    {
        public InsertPriceReceivedMessage(object sender, string identifier, IPrice price)
            : base(sender)
        {
            Identifier = identifier;
            Price = price;
        }

        public string Identifier { get; private set; }

        public IPrice Price { get; private set; }
    }
}
