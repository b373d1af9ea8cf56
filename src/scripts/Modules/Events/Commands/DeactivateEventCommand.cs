/*
 * Ends a user's event: ExecuteCommand marks the user event inactive, asks the event manager for
 * the template's wizard and deactivates it there, then publishes an EventFinishedMessage carrying
 * the template id.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Events.Messages;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Events.Commands {
	public class DeactivateEventCommand : AbstractCommand {
		private IMessageBus _bus;
		private IUserEvent _userEvent;
		private IEventTemplate _template;
		private IEventManager _manager;

		public DeactivateEventCommand(IMessageBus bus, IUserEvent userEvent, IEventTemplate template, IEventManager manager) : base() {
			_bus = bus;
			_userEvent = userEvent;
			_template = template;
			_manager = manager;
		}

		public override string CommandName {
			get { return "deactivateEvent"; }
		}

		/// <summary>
		/// Unlike the payment requests, this does not call the base method, so event_id is the only
		/// value added here.
		/// </summary>
		protected override void AddTransferData(Dictionary<string, object> data) {
			data.Add("event_id", _userEvent.EventId);
		}

		protected override void ExecuteCommand() {
			_userEvent.Active = false;

			IEventWizard wizard = _manager.GetEventWizard(_template);
			wizard.DeactivateEvent();

			// raise messages
			_bus.Publish(new EventFinishedMessage(this, _template.Id));
		}
	}
}
