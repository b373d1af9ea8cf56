/*
 * Bus message that signals the set of current visitors has changed; it carries only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class CurrentVisitorsChangedMessage : MessageBase
    {
        #region ctor

        public CurrentVisitorsChangedMessage(object sender) : base(sender)
        { }

        #endregion ctor
    }
}
