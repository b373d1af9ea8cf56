namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Base of the game's messages: keeps the sender.
    /// </summary>
    public abstract class MessageBase : IMessage
    {
        private readonly object _sender;

        protected MessageBase(object sender)
        {
            _sender = sender;
        }

        public object Sender
        {
            get { return _sender; }
        }
    }
}
