using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// Shows the loading screen with a text (while a park is loaded, the game restarts, ...).
    /// </summary>
    public class ShowLoadingScreenMessage : MessageBase
    {
        public ShowLoadingScreenMessage(string message, object sender)
            : base(sender)
        {
            Message = message;
        }

        public string Message { get; private set; }

        /// <summary>
        /// The name of the player whose park is loaded, when it is a friend's.
        /// </summary>
        public string UserName { get; set; }
    }
}
