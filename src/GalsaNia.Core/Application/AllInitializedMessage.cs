using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Published once every registered initializable is initialized.
    /// </summary>
    public class AllInitializedMessage : MessageBase
    {
        public AllInitializedMessage(object sender) : base(sender)
        {
        }
    }
}
