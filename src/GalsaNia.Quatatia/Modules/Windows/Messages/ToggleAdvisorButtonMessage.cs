using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Messages
{
    /// <summary>
    /// Switches the advisor button of the menu on or off.
    /// </summary>
    public class ToggleAdvisorButtonMessage : MessageBase
    {
        public ToggleAdvisorButtonMessage(object sender)
            : base(sender)
        {
        }
    }
}
