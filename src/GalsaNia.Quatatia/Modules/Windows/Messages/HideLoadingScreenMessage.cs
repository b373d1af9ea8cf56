using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// Asks the loading screen to hide once the game is ready; <see cref="LoadingScreenHiddenMessage"/> follows when it is gone.
    /// </summary>
    public class HideLoadingScreenMessage : MessageBase
    {
        public HideLoadingScreenMessage(object sender)
            : base(sender)
        {
        }
    }
}
