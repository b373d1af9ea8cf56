/*
 * Action that removes the trigger whose id is stored in trigger_id, fetching the trigger manager
 * from the service locator at execution time.
 */
using System.Collections.Generic;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Service;
using System;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.Triggers.Commands;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class RemoveTriggerAction : VOAction
    {
        public string trigger_id { get; set; }

        public RemoveTriggerAction()
        {
            
        }        
        
        /// <summary>
        /// Ignores globalActionParams; the lookup by id and the removal both go through the same
        /// manager instance.
        /// </summary>
        public override void Execute(Dictionary<GlobalActionParam, Object> globalActionParams)
        {
            var triggerManager = ServiceLocator.Instance.GetService<ITriggerManager>();
            triggerManager.RemoveTrigger(triggerManager.GetTriggerById(trigger_id));            
        }
    }
}
