using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// The loading screen is gone and the park can be seen.
    /// </summary>
    public class LoadingScreenHiddenMessage : MessageBase
    {
        public LoadingScreenHiddenMessage(object sender)
            : base(sender)
        {
        }
    }
}
