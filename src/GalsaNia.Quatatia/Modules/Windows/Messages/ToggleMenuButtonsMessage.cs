using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// Opens (<see cref="Show"/>) or folds the menu buttons.
    /// </summary>
    public class ToggleMenuButtonsMessage : MessageBase
    {
        public ToggleMenuButtonsMessage(object sender, bool show)
            : base(sender)
        {
            Show = show;
        }

        public bool Show { get; private set; }
    }
}
