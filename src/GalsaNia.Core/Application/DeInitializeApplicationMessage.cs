using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Asks the application to de-initialize (before a re-login initializes it afresh).
    /// </summary>
    public class DeInitializeApplicationMessage : MessageBase
    {
        /// <summary>
        /// The sender is handed to the base message as its publisher.
        /// </summary>
        public DeInitializeApplicationMessage(object sender) : base(sender)
        {
        }
    }
}
