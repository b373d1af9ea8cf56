/*
 * Payload-free message; its IPaymentRequest type argument identifies which kind of request failed.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment.Messages
{
    public class PaymentFailMessage<TRequest> : MessageBase where TRequest : IPaymentRequest
    {
        public PaymentFailMessage(object sender) : base(sender)
        {
        }
    }
}
