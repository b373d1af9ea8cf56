using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Helper.Messages
{
    /// <summary>
    /// Turns swiping of the swipe lists off (while something is dragged) or on again.
    /// </summary>
    public class ChangeSwipeEnabledStateMessage : MessageBase
    {
        public ChangeSwipeEnabledStateMessage(object sender, bool swipeEnabled)
            : base(sender)
        {
            SwipeEnabled = swipeEnabled;
        }

        public bool SwipeEnabled { get; private set; }
    }
}
