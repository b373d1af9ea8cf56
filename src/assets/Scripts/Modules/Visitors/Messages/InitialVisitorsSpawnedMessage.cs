/*
 * Bus message that signals the initial visitors have spawned; it carries only its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class InitialVisitorsSpawnedMessage : MessageBase
    {
        #region ctor

        public InitialVisitorsSpawnedMessage(object sender) : base(sender)
        { }

        #endregion ctor
    }
}
