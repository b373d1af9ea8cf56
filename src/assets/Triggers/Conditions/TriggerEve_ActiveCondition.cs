/*
 * Condition that is met while a given event is active. CalcProgress reads the user's event and
 * reports 1 only when it exists and is active. After Init, activation and finish messages for the
 * same event id set Progress to 1 and 0 directly. Init must run before CalcProgress, since Init is
 * where the event manager is fetched.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Events.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    [Description("Triggered when the main event phase is active")]
    public class EventActiveCondition : VOCondition
    {
        // Private Properties:
        [NonSerialized]
        private IEventManager _eventManager;

        // Constructor:
        public EventActiveCondition()
        {
        }

        // Public Methods:
        [TypeConverter(typeof(EventFieldConverter))]
        [JsonProperty("event_id")]
        public string EventId { get; set; }

        // Protected Methods:

        protected override int CalcProgress()
        {
            var userEvent = _eventManager.GetUserEvent(EventId);
            // A missing user event counts as inactive and gives 0.
            return userEvent != null && userEvent.Active ? 1 : 0;
        }

        protected override void DeInit()
        {
        }

        protected override void Init()
        {
            _eventManager = ServiceLocator.Instance.GetService<IEventManager>();
            Subscribe(_bus.Subscribe<EventActivatedMessage>(OnEventActivated));
            Subscribe(_bus.Subscribe<EventFinishedMessage>(OnEventDeactivated));
        }

        private void OnEventDeactivated(EventFinishedMessage obj)
        {
            // Messages for other events are ignored, so each condition reacts only to its own
            // EventId.
            if (obj.EventId == EventId)
            {
                Progress = 0;
            }
        }

        private void OnEventActivated(EventActivatedMessage msg)
        {
            if (msg.EventId == EventId)
            {
                Progress = 1;
            }
        }

        public override string GetTaskText()
        {
            return Loca.Get("event_active_text");
        }
    }
}
