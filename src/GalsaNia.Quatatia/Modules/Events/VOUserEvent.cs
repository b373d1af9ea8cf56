/*
 * Pairs an event id read from Json with the event's runtime active flag and template; the event
 * conditions read Active.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Events
{
	public class VOUserEvent : IUserEvent
	{
		// Public methods:
		[JsonProperty("event_id")]
		public string EventId { get; set; }

		public bool Active { get; set; }

        public IEventTemplate Template { get; set; }
	}
}
