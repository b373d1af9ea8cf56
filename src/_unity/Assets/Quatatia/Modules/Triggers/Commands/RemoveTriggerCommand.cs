/*
 * Command named removeTrigger whose transfer data holds only the trigger's id; its local
 * ExecuteCommand does no work, so the sent id is all the command carries.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Commands
{
    public class RemoveTriggerCommand : AbstractCommand
    {
        private VOTrigger _trigger;

        public RemoveTriggerCommand(VOTrigger trigger)
        {
            _trigger = trigger;

        }

        protected override void ExecuteCommand()
        {
            
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("trigger_id", _trigger.Id);
        }

        public override string CommandName
        {
            get { return "removeTrigger"; }
        }
    }
}
