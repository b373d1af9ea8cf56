/*
 * Bus message that signals visitor desires have changed; it carries only its sender.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorDesiresChangedMessage : MessageBase
    {
        #region ctor

        public VisitorDesiresChangedMessage(object sender) : base(sender)
        { }

        #endregion ctor
    }
}
