/*
 * Debug command handler that runs one IAction directly under the command name executeAction.
 * ExecuteCommand calls the action's Execute, and AddTransferData sends the serialized action plus
 * its GetParams result under client_params.
 */
using GalsaNia.Scripts.Debugging.Commands;
using GalsaNia.Core.Service;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;

namespace Assets.Quatatia.Modules.Triggers.Actions.Debug
{
    class ExecuteActionCommandHandler : AbstractDebugCommandHandler
    {
        private readonly IAction _action;

        public ExecuteActionCommandHandler(IAction action)
        {
            _action = action;
        }

        public override string CommandName { get { return "executeAction"; } }

        public override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            var serializedAction = Converter.SerializeObject(_action);
            Converter.PopulateObject(data, serializedAction, false);

            data.Add("client_params", _action.GetParams());
        }

        public override void ExecuteCommand()
        {
            // Passes null, so an action run this way gets no global params, unlike the shared
            // dictionary that SetTriggerExecutedCommand supplies.
            _action.Execute(null);
        }
    }
}
