/*
 * Messages carrying the payment request that succeeded. The non-generic form fixes the request
 * type to IPaymentRequest, so subscribers can listen for any request without naming a concrete
 * type.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment.Messages
{
    public class PaymentSuccessMessage : PaymentSuccessMessage<IPaymentRequest>
    {
        public PaymentSuccessMessage(object sender, IPaymentRequest request) : base(sender, request)
        {
        }
    }

    public class PaymentSuccessMessage<TRequest> : MessageBase where TRequest : IPaymentRequest
    {
        public PaymentSuccessMessage(object sender, TRequest request) : base(sender)
        {
            Request = request;
        }

        public TRequest Request { get; set; }
    }
}
