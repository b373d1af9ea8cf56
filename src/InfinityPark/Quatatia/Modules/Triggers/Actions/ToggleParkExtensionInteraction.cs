/*
 * Trigger action that sets the extension manager's Enabled switch to this action's enable value,
 * which also publishes the change.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Extension;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    public class ToggleParkExtensionInteraction : VOAction
    {
        public bool enable { get; set; }
        
        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            ServiceLocator.Instance.GetService<IExtensionManager>().Enabled =  enable;
        }
    }
}
