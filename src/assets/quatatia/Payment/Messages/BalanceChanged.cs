using GalsaNia.Core.Messages;

/// <summary>
/// Payload-free message that Balance publishes once per applied change set.
/// </summary>
public class BalanceChanged : MessageBase
{
    public BalanceChanged(object sender)
        : base(sender)
    {

    }
}
