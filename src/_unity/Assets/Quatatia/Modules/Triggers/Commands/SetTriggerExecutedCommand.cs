/*
 * Command that runs a fired trigger's actions, cleans up its conditions and publishes
 * TriggerExecutedMessage. As setTriggerExecuted, it sends the trigger id along with the action and
 * condition params it collected.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Modules.Triggers.Commands
{
	public class SetTriggerExecutedCommand : AbstractCommand
	{
	    private VOTrigger _trigger;

	    private List<Dictionary<string, object>> _actionParams;
        private List<Dictionary<string, object>> _conditionParams;

        public SetTriggerExecutedCommand(VOTrigger trigger)
		{
			_trigger = trigger;
		    _actionParams = new List<Dictionary<string, object>>();
		    _conditionParams = new List<Dictionary<string, object>>();
		}

	    protected override void ExecuteCommand()
	    {
	        // All actions share one dictionary in list order, so entries an earlier action adds
	        // are visible to the later ones.
	        var globalvars = new Dictionary<GlobalActionParam, object>();

	        foreach (var action in _trigger.actions)
	        {
	            action.Execute(globalvars);
                // Params are read after Execute, so they reflect each action's state once it has
                // run.
                _actionParams.Add(action.GetParams());
	        }

            foreach (var condition in _trigger.Conditions)
            {
                condition.CleanUp();
                _conditionParams.Add(condition.GetParams());
            }

            _messageBus.Publish(new TriggerExecutedMessage(this, _trigger));
        }

	    /// <summary>
	    /// The lists are filled only by ExecuteCommand and are never cleared, so they are empty
	    /// before it runs and grow again if it runs twice.
	    /// </summary>
	    protected override void AddTransferData(Dictionary<string, object> data)
	    {
	        data.Add("trigger_id", _trigger.Id);
	        data.Add("action_params", _actionParams);
            data.Add("condition_params", _conditionParams);
	    }

	    public override string CommandName
	    {
	        get { return "setTriggerExecuted"; }
	    }
	}
}
