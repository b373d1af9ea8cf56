namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// A message sent over the message bus; it knows who sent it.
    /// </summary>
    public interface IMessage
    {
        object Sender { get; }
    }
}
