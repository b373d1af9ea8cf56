/*
 * Condition that is met once a given event has finished. CalcProgress reports 1 when the user's
 * event exists and is no longer active. An EventFinishedMessage for the same id also sets Progress
 * to 1. Init fetches the event manager, so it must run before CalcProgress.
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
    [Description("Triggered when the main event phase is finished (EndDate reached)")]
    public class EventFinishedCondition : VOCondition
    {
        // Private Properties:
        [NonSerialized]
        private IEventManager _eventManager;

        // Constructor:
        public EventFinishedCondition()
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
            // A user event that is not found gives 0, so an unknown event id never counts as
            // finished.
            return userEvent != null && !userEvent.Active ? 1 : 0;
        }

        protected override void DeInit()
        {
        }

        protected override void Init()
        {
            _eventManager = ServiceLocator.Instance.GetService<IEventManager>();
            Subscribe(_bus.Subscribe<EventFinishedMessage>(OnEventFinished));
        }

        private void OnEventFinished(EventFinishedMessage msg)
        {
            if (msg.EventId == EventId) Progress = 1;
        }

        public override string GetTaskText()
        {
            return Loca.Get("event_finished_text");
        }
    }
}
