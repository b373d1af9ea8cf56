/*
 * A bus message telling listeners the event list changed; it carries the publishing event manager
 * so handlers can read its current events.
 */
using GalsaNia.Core.Messages;

namespace Assets.Quatatia.Modules.Events.Messages
{
    public class EventsChangedMessage : MessageBase
    {
        public new GalsaNia.Quatatia.Modules.Events.IEventManager EventManager { get; private set; }

        public EventsChangedMessage(GalsaNia.Quatatia.Modules.Events.IEventManager sender)
            : base(sender)
        {
            EventManager = sender;
        }
    }
}
