/*
 * Two bus messages that carry their sender and an event id, which is read-only after construction;
 * one names an event as activated and the other as finished.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Events.Messages
{
    public class EventActivatedMessage : MessageBase
    {
        public EventActivatedMessage(object sender, string eventId) : base(sender)
        {
            EventId = eventId;
        }

        public string EventId { get; private set; }
    }

    public class EventFinishedMessage : MessageBase
    {
        public EventFinishedMessage(object sender, string eventId) : base(sender)
        {
            EventId = eventId;
        }

        public string EventId { get; private set; }
    }
}
