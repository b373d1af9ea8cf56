using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Payment.Messages
{
    /// <summary>
    /// Reports one currency's balance change; To is the amount actually stored, after any cap, and
    /// may equal From.
    /// </summary>
    public class CurrencyChangedMessage : MessageBase
    {
        public CurrencyChangedMessage(object sender, Currency currency, uint from, uint to) : base(sender)
        {
            Currency = currency;
            From = from;
            To = to;
        }

        public Currency Currency { get; private set; }

        public uint From { get; private set; }
        public uint To { get; private set; }

    }
}
