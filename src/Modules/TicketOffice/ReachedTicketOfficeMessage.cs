/*
 * A bus message carrying the ticket price one visitor paid on reaching the ticket office.
 * TicketOfficeManager adds this amount to the office.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    public class ReachedTicketOfficeMessage : MessageBase
    {
        public ReachedTicketOfficeMessage(object sender, float payedTicketPrice) : base(sender)
        {
            PayedTicketPrice = payedTicketPrice;
        }

        public float PayedTicketPrice { get; private set; }
    }
}
