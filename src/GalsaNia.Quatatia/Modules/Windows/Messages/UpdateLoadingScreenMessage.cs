using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// Tells the loading screen that a part (texts, a template, a resource) starts or has finished loading.
    /// </summary>
    public class UpdateLoadingScreenMessage : MessageBase
    {
        public UpdateLoadingScreenMessage(string message, object sender, bool finished)
            : base(sender)
        {
            Message = message;
            Finished = finished;
        }

        /// <summary>
        /// The text key of the part.
        /// </summary>
        public string Message { get; private set; }

        public bool Finished { get; private set; }
    }
}
