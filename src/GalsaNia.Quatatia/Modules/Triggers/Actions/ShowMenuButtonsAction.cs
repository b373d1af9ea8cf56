/*
 * Trigger action that publishes a ToggleMenuButtonsMessage with show set to true. MenuButtons
 * expands the menu only if it is collapsed, so repeated runs change nothing. It does not read
 * globalActionParams.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Description("Displays the main menu buttons on the right.")]
    public class ShowMenuButtonsAction : VOAction
    {
        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            var msg = new ToggleMenuButtonsMessage(this, true);
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(msg);
        }
    }
}
