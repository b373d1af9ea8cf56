using GalsaNia.Core.Messages;

/// <summary>
/// Payload-free bus message; only its type tells subscribers what happened.
/// </summary>
public class PaymentCanceledMessage : MessageBase
{
    public PaymentCanceledMessage(object sender)
        : base(sender)
    {

    }
}
