/*
 * Command that activates an event. It registers an active user event for the template, lets the
 * template's wizard run its activation, announces the change on the bus and opens the wizard's
 * popup. The wizard's client data is kept so that AddTransferData can send it along with the event
 * id.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Events.Messages;
using Assets.Quatatia.Modules.Events.Messages;

namespace GalsaNia.Quatatia.Modules.Events.Commands
{
    public class ActivateEventCommand : AbstractCommand
    {
        private readonly IEventTemplate _eventTemplate;
        private readonly IEventManager _manager;
        /// <summary>
        /// Set only inside ExecuteCommand; before that it is null.
        /// </summary>
        private Dictionary<string, string> _clientData;

        public ActivateEventCommand(IEventTemplate eventTemplate, IEventManager manager)
        {
            _eventTemplate = eventTemplate;
            _manager = manager;
        }

        public override string CommandName { get { return "activateEvent";} }

        protected override void ExecuteCommand()
        {
            VOUserEvent userEvent = new VOUserEvent();
            userEvent.EventId = _eventTemplate.Id;
            userEvent.Active = true;
            userEvent.Template = _eventTemplate;

            _manager.AddNewEvent(userEvent);

            var wizard = _manager.GetEventWizard(_eventTemplate);
            // The wizard is looked up after the user event has been added, and its activation
            // result becomes the client data for transfer.
            _clientData = wizard.ActivateEvent();

            _messageBus.Publish(new EventActivatedMessage(this, _eventTemplate.Id));
            // Both messages are published before the popup opens, so listeners see the new event
            // first.
            _messageBus.Publish(new EventsChangedMessage(_manager));

            wizard.OpenEventPopup();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("event_id", _eventTemplate.Id);
            data.Add("client_data", _clientData);
        }
    }
}
