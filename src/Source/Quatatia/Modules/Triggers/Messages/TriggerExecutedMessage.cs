/*
 * Bus message carrying a trigger that has executed; TriggerExecutedCondition listens for it and
 * matches the trigger id.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Messages {
	public class TriggerExecutedMessage : MessageBase {
		public VOTrigger Trigger {
			get;
			private set;
		}

		public TriggerExecutedMessage(object sender, VOTrigger trigger) : base(sender) {
			Trigger = trigger;
		}
	}
}
