/*
 * Payload-free message; its PaymentResponse type argument alone distinguishes one kind from
 * another on the bus.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment.Messages
{
    public class PaymentPerformedMessage<TResponse> : MessageBase where TResponse : PaymentResponse
    {
        public PaymentPerformedMessage(object sender) : base(sender)
        {
        }
    }
}
